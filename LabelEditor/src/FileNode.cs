/*
 * Defines the concrete node kinds for the label tree; each constructor only fixes an icon pack URI
 * and, for most kinds, a localized name looked up in the application resources. Five kinds derive
 * from ParentItem and three directly from BaseItem. InternetFileNote and LocalFileItemNote set no
 * name, so the code that builds them supplies it along with the path.
 */
using System;


namespace LabelEditor
{
    //define the file and directory not
    
    public class setupNode : ParentItem
    {
        

        public setupNode()
        {
            // Needs a running WPF Application because Application.Current is dereferenced; a
            // missing key or a non-string resource leaves name null through the as cast.
            this.name = System.Windows.Application.Current.Resources["modelfuntion"] as string;
            this.img = "/LabelEditorLibrary;component/Images/20190806/setup_ml.png";
            
        }
    }

    public class setupForUpdateNode : BaseItem
    {
        public setupForUpdateNode()
        {
            this.img = "/LabelEditorLibrary;component/Images/20190806/updatelm.png";
            this.name = System.Windows.Application.Current.Resources["updatemodel"] as string;
        }
    }
    //define internetnote
    public class InternetFileNote : ParentItem
    {
       

        public InternetFileNote()
        {
            // Name is left unset here, so whoever creates this node must assign both name and
            // path.
            this.img = "/LabelEditorLibrary;component/Images/20190806/internetDownLoad.png";
        }
      
        //the filepath
        public string path { get; set; }
    }

    public class LocalFileNote : ParentItem
    {
       

        public LocalFileNote()
        {
            this.img = "/LabelEditorLibrary;component/Images/20190806/filem.png";
            this.name = System.Windows.Application.Current.Resources["localmodel"] as string;
        }
    }

    //define the fileitemnote
    public class LocalFileItemNote : BaseItem
    {
        public LocalFileItemNote()
        {
            this.img = "/LabelEditorLibrary;component/Images/20190806/filem.png";
        }
        //the filepath
        public string path { get; set; }
    }
    //define the loaddata ;;
    public class LoadData : BaseItem
    {
        public LoadData()
        {
            this.img = "/LabelEditorLibrary;component/Images/20190806/refreshbt.png";
            this.name = System.Windows.Application.Current.Resources["dataloading"] as String;
        }

    }
    public class publicCategory : ParentItem
    {
        public publicCategory()
        {
            this.name = System.Windows.Application.Current.Resources["publicmodel"] as string;
            // Same icon as InternetFileNote and privateCategory, so only the name tells these
            // nodes apart.
            this.img = "/LabelEditorLibrary;component/Images/20190806/internetDownLoad.png";
        }
        /// <summary>
        /// Untyped holder that this class never reads or writes; its contents depend on whoever
        /// fills it.
        /// </summary>
        public object jsonobj { get; set; }
    }
    public class privateCategory : ParentItem
    {
        public privateCategory()
        {
            this.name = System.Windows.Application.Current.Resources["privatemodel"] as string;
            this.img = "/LabelEditorLibrary;component/Images/20190806/internetDownLoad.png";
        }
    }
}
