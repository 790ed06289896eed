namespace Milelix._1DCode
{
    /// <summary>
    /// The shared 1D encoding tools that Encode1DToolsFactory hands out; the encoding itself is
    /// in Milelix.Barcode1D.Encoding.BCGEN1D.
    /// </summary>
    public class Encode1DTools
    {
    }
}
