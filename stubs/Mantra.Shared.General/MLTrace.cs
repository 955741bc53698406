// Stand-in for Mantra.Shared.General.MLTrace (the library's trace log): writes each line to System.Diagnostics.Trace.
using System.Diagnostics;

namespace Mantra.Shared.General
{
    public static class MLTrace
    {
        public static void Log(string format, params object[] args)
        {
            Trace.WriteLine(args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
