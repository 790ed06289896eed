/*
 * Declares a class whose only member is an empty parameterless constructor.
 */
namespace Api
{
    public class ApiTool
    {
        public ApiTool()
        { 
        
        
        }

    }
}
