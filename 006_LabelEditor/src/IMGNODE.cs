namespace LabelEditor
{
}
