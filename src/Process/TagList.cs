/*
 * Holds one page of DbTag records and an int array of pager entries, both initially null.
 */
using Belsalia.Component;

namespace Process
{
    public class TagList
    {
        public DbTag[] List = null;
        public int[] Pages = null;
    }
}
