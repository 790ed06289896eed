/*
 * Holds the display state that every tree node shares: an icon path, a name, a depth that starts
 * at 1, and an expanded flag that calls one registered handler when it is set to true.
 */
using System;

namespace LabelEditor
{
    //set noteitem
    /*
    primary note
    */
    public class BaseItem
    {
        private int _Deepth=1;

        public string img { get; set; }
        public string name { get; set; }

        public int Deepth
        {
            get
            {
                return this._Deepth;
            }
            set
            {
                this._Deepth = value;
            }
        }
       // delegate event
        NoteExpandedEvent doNoteEvent;
        /// <summary>
        /// Write-only, and it assigns rather than adds, so a second handler replaces the first.
        /// </summary>
        public NoteExpandedEvent DoNoteEvent
        {
            set
            {
                this.doNoteEvent = value;
            }
        }
        private Boolean _IsExpanded = false;

        public Boolean IsExpanded
        {
            get
            {
                return this._IsExpanded;
            }

            set
            {
                if (doNoteEvent != null)
                {
                    // Runs before the field is updated, so the handler receives the previous
                    // value; setting true again fires again, and setting false never fires.
                    if (value)
                    {
                        //raise the event
                        doNoteEvent(this._IsExpanded, this);
                    }
                }
                this._IsExpanded = value;
            }
        }
    }
}
