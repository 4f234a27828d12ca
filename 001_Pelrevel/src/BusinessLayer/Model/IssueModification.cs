/*
 * Carries one change to an issue: an optional numeric id, a related id string, flags for whether
 * the change is service related and whether it changes status, and a note.
 */
using SQLite;

namespace Pelrevel.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class IssueModification
    {
        public long? id { get; set; }
        public string relatedId { get; set; }
        public bool serviceRelated { get; set; }
        public bool statusChange { get; set; }
        public string note { get; set; }

        /// <summary>
        /// Both id and note can be left out: id accepts null, and note is optional.
        /// </summary>
        public IssueModification(long? id, string relatedId, bool serviceRelated, bool statusChange, string note = "")
        {
            this.id = id;
            this.relatedId = relatedId;
            this.serviceRelated = serviceRelated;
            this.statusChange = statusChange;
            this.note = note;
        }
    }
}
