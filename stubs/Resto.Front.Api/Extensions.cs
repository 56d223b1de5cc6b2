// Stand-in for the front (point-of-sale) program's API, which no package registry serves: the
// types the plug-in names, with the members it calls.

namespace Resto.Front.Api.Extensions
{
    public static class LogExtensions
    {
        public static void InfoFormat(this ILog log, string format, params object[] args)
        {
            log.Info(string.Format(format, args));
        }

        public static void WarnFormat(this ILog log, string format, params object[] args)
        {
            log.Warn(string.Format(format, args));
        }
    }
}
