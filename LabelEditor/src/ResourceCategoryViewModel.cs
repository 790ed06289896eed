/*
 * Defines two tree node types that extend BaseItem: a parent node and a category node carrying
 * classification and parent ids. Each sets its icon path in the constructor and exposes a child
 * collection that is created on first read and reports replacement through PropertyChanged.
 */
using Beldator;
using System.Windows.Resources;
using System.Windows;

namespace LabelEditor
{
    public class ParentItem : BaseItem, System.ComponentModel.INotifyPropertyChanged
    {
        private System.Collections.ObjectModel.ObservableCollection<BaseItem> _child;

        /// <summary>
        /// The icon path goes into img, which comes from BaseItem.
        /// </summary>
        public ParentItem() { 
        
            this.img = "/LabelEditorLibrary;component/Images/20190806/localm.png";

        }

        

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reading never returns null, since an empty collection is created on first access; that
        /// creation raises no event.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<BaseItem> child
        {
            get
            {
                if (this._child == null)
                {
                    this._child = new System.Collections.ObjectModel.ObservableCollection<BaseItem>();

                }
                return this._child;
            }
            // Only replacing the whole collection raises PropertyChanged; items added to it report
            // through the collection's own events.
            set
            {
                this._child = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("child"));
                }
            }
        }
    }

    /// <summary>
    /// Category node; classification_id and parent_id are plain stored values that raise no change
    /// events.
    /// </summary>
    public class publicCategoryNote : BaseItem, System.ComponentModel.INotifyPropertyChanged
    {
        private System.Collections.ObjectModel.ObservableCollection<BaseItem> _child;

        public publicCategoryNote() {
            
            this.img = "/LabelEditorLibrary;component/Images/20190806/privateCategoryNodeIco.png";


        }
        public int classification_id
        {
            get;
            set;
        }

        public int parent_id
        {
            get;
            set;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same lazy creation and change notice as ParentItem.child.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<BaseItem> child
        {
            get
            {
                if (this._child == null)
                {
                    this._child = new System.Collections.ObjectModel.ObservableCollection<BaseItem>();

                }
                return this._child;
            }
            set
            {
                this._child = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("child"));
                }
            }
        }
    
    }
}
