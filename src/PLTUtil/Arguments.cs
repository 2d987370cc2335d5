using System;
using System.Collections.Generic;

namespace PLTUtil
{
    /// <summary>
    /// Command-line switches written /name:value or -name:value (or with = in place of :).
    /// </summary>
    public class Arguments
    {
        private Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Takes the arguments as Environment.GetCommandLineArgs gives them; element 0, the
        /// program's path, is skipped.
        /// </summary>
        public Arguments(string[] args)
        {
            for (int i = 1; i < args.Length; i++)
            {
                string arg = args[i];

                if (arg.Length < 2 || (arg[0] != '/' && arg[0] != '-'))
                {
                    continue;
                }

                // The value is what follows the first : or =, so a path keeps its own colons.
                int sep = arg.IndexOfAny(new char[] { ':', '=' });

                if (sep < 0)
                {
                    parameters[arg.Substring(1)] = "";
                }
                else
                {
                    parameters[arg.Substring(1, sep - 1)] = arg.Substring(sep + 1);
                }
            }
        }

        /// <summary>
        /// The switch's value, "" for a switch given with no value, null for an absent one.
        /// </summary>
        public string this[string name]
        {
            get
            {
                string value;
                return parameters.TryGetValue(name, out value) ? value : null;
            }
        }
    }
}
