/*
 * Holds one page of DbLog records and an int array of pager entries, both initially null.
 */
using Belsalia.Component;

namespace Process
{
    public class LogList
    {
        public DbLog[] List = null;
        public int[] Pages = null;
    }
}
