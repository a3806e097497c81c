/*
 * Describes one compensation tube: whether it is used, its name, label, comment and type, and a
 * numeric object ID. All strings start empty, Use starts false and TubeObjectID is 0. Unlike the
 * other tube classes, it is not marked Serializable.
 */
using System;

namespace VelbeFen
{
    public class CompensationTubeItem
    {
        public CompensationTubeItem()
        {
            this.Use = false;
            this.TubeName = String.Empty;
            this.Label = String.Empty;
            this.Comment = String.Empty;
            this.TubeType = String.Empty;
        }

        public String TubeType
        {
            get;
            set;
        }

        public Boolean Use
        {
            get;
            set;
        }

        public String TubeName
        {
            get;
            set;
        }

        public String Label
        {
            get;
            set;
        }

        public String Comment
        {
            get;
            set;
        }

        public UInt32 TubeObjectID
        {
            get;
            set;
        }
    }
}
