// Stand-in for OpenNETCF.Reflection's Assembly2: the desktop framework has the call itself.
using System.Reflection;

namespace OpenNETCF.Reflection
{
    public static class Assembly2
    {
        public static Assembly GetEntryAssembly()
        {
            return Assembly.GetEntryAssembly();
        }
    }
}
