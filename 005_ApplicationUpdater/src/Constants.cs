using System.Windows;

namespace ApplicationUpdater
{
    public class Constants
    {
        public static readonly string RemoteUrl = "http://app.example/EditorUpdate1";
    }
}
