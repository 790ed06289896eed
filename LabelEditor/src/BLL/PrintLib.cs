/*
 * Classifies printers by their device path and display name. Each Is test reports whether the path
 * contains one fixed VID/PID substring, and IsHavePrintNameByPath accepts a path that passes any
 * of seven of those tests. GetPrintTypeByNameOrPath turns a lowercased name, or failing that the
 * path, into a new PrintType instance. All members are static and keep no state, so they can be
 * called in any order.
 */
using System;

namespace LabelEditor.BLL
{
    /// <summary>
    /// Identifies printer models by matching USB VID/PID substrings in the device path. A null path
    /// is converted to a string first, so it never throws here.
    /// </summary>
    public class PrintLib
    {
        /// <summary>
        /// Every branch returns true, so the order of the tests never changes the result. Any
        /// non-empty path containing one of the six distinct substrings below is accepted.
        /// </summary>
        public static bool IsHavePrintNameByPath(string vpath) {
            vpath = CommonLibrary.Comm.Conversion.ToString(vpath);
            // This also catches a null path, which has already been turned into a string, before
            // any substring search runs.
            if (vpath == string.Empty)
            {
               return false;
            }

            if (IsPtDc(vpath))
            {
                return true;
            }
            else if (IsT3200(vpath))
            {
                return true;
            }
            else if (IsT3210(vpath))
            {
                return true;
            }else if (IsPt80Dc(vpath))
            {
                return true;
            }else if (IsPt82Dc(vpath))
            {
                return true;
            }
            else if (IsPt3100P(vpath))
            {
                return true;
            }else if (IsT6000AC(vpath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches the same VID/PID as IsPt82Dc, so the two cannot be told apart by path alone.
        /// </summary>
        public static bool IsPt3100P(string vpath)
        {
            vpath = CommonLibrary.Comm.Conversion.ToString(vpath);
            // IndexOf(string) with no StringComparison argument is case-sensitive and
            // culture-sensitive. A path written as "vid_0483&pid_5054" therefore would not match,
            // and the same holds for every test in this class.
            if (vpath.IndexOf("VID_0483&PID_5054") >= 0)
            {
                return true;
            }
            return false;
        }

        public static bool IsPt80Dc(string vpath)
        {
            vpath = CommonLibrary.Comm.Conversion.ToString(vpath);
            if (vpath == string.Empty)
            {
                return false;
            }
            if (vpath.IndexOf("VID_0483&PID_5A19") >= 0)
            {
                return true;
            }
            return false;
        }

        public static bool IsPt82Dc(string vpath)
        {
            vpath = CommonLibrary.Comm.Conversion.ToString(vpath);
            if (vpath == string.Empty)
            {
                return false;
            }
            if (vpath.IndexOf("VID_0483&PID_5054") >= 0)
            {
                return true;
            }
            return false;
        }

        public static bool IsT3200(string vpath)
        {
            vpath = CommonLibrary.Comm.Conversion.ToString(vpath);
            // There is no empty check here. An empty path makes IndexOf return -1, so the result
            // is still false.
            if (vpath.IndexOf("VID_195F&PID_0001") >= 0)
            {
                return true;
            }
            return false;
        }

        public static bool IsT3210(string vpath)
        {
            vpath = CommonLibrary.Comm.Conversion.ToString(vpath);
            if (vpath.IndexOf("VID_195F&PID_0002") >= 0)
            {
                return true;
            }
            return false;
        }

        public static bool IsPtDc(string vpath)
        {
            vpath = CommonLibrary.Comm.Conversion.ToString(vpath);
            if (vpath == string.Empty)
            {
                return false;
            }
            if (vpath.IndexOf("VID_0483&PID_5720") >= 0)
            {
                return true;
            }
            return false;
        }

        public static bool IsT6000AC(string vpath)
        {
            vpath = CommonLibrary.Comm.Conversion.ToString(vpath);
            if (vpath == string.Empty)
            {
                return false;
            }
            if (vpath.IndexOf("VID_0519&PID_2013") >= 0)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Name matching is case-insensitive and takes precedence over the path. The path is
        /// consulted only for the T-series models. Returns null if nothing matches, and name must
        /// not be null.
        /// </summary>
        public static PrintType GetPrintTypeByNameOrPath(string name,string vpath)
        {
            PrintType _PrintType = null;
            // Names are compared exactly after lowercasing, so surrounding spaces make a name fall
            // through to the path checks. For example, "PT3100P (X)" lowercases to "pt3100p (x)".
            // It fails the exact "pt-3100p" test but passes StartsWith("pt3100p").
            if (name.ToLower() == "pt-66dc" || name.ToLower() == "te37")
            {
                _PrintType = new PT66DC();
            }else if (name.ToLower() == "pt-50dc")
            {
                _PrintType = new PT50DC();
            }else if (name.ToLower() == "c51dc")
            {
                _PrintType = new C51DC();
            }else if (name.ToLower() == "c56dc")
            {
                _PrintType = new C56DC();
            }else if (name.ToLower() == "pt-55dc")
            {
                _PrintType = new PT55DC();
            }else if (name.ToLower() == "pt-51dc")
            {
                _PrintType = new PT51DC();
            }else if (name.ToLower() == "pt-80dc")
            {
                _PrintType = new PT80DC();
            }else if (name.ToLower() == "pt-82dc")
            {
                _PrintType = new PT82DC();
            }else if (name.ToLower() == "pt-112dc" || name.ToLower() == "pt-128dc")
            {
                _PrintType = new PT112DC();
            }
            else if (name.ToLower() == "pt-3100p" || name.ToLower().StartsWith("pt3100p"))
            {
                // The designer lists an attached one as "PT3100P (<device path>)".
                _PrintType = new PT3100P_1();
            }
            else if (IsT3200(vpath))
            {
                // This is reached only when no name matched. If a path contained more than one of
                // the T-series substrings, the earliest test here would decide the type.
                _PrintType = new T3200();
            }
            else if (IsT3210(vpath))
            {
                _PrintType = new T3210();
            }
            else if (IsT6000AC(vpath))
            {
                _PrintType = new T6000AC();
            }
            // For example, the name "PT-80DC" gives PT80DC whatever the path is. An empty name
            // with a path containing "VID_195F&PID_0002" gives T3210. A name and path that both
            // match nothing give null.
            return _PrintType;
        }
    }
}
