/*
 * Names an account group; [Key] marks accounttype_id as primary key.
 */
using System.ComponentModel.DataAnnotations;

namespace Velnerio.data
{
    public class account_type
    {
        [Key]
        public int accounttype_id { get; set; }
        public string account_group { get; set; }
    }
}
