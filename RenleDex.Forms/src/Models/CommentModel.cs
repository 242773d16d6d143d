/*
 * Holds one comment record as plain settable properties, with no behaviour or validation; any
 * value, including null text, is accepted.
 */
namespace RenleDex.Forms.Models
{
    using System;
    
    public class CommentModel
    {
        public int Id { get; set; }        
        public string FireBaseId { get; set; }
        public int participantId { get; set; }        
        public string Comment { get; set; }
        public string CommentType { get; set; }
        public System.DateTime CreatedOn { get; set; }    
    }
    
}
