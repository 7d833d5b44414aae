/*
 * Wraps one string of ESTA remark text that is given at construction and can be replaced later.
 */
namespace LorviNix.Models
{
    public class ESTADefinition
    {
        public ESTADefinition(string contents)
        {
            ESTARemarks = contents;
        }

        public string ESTARemarks { get; set; }
    }
}
