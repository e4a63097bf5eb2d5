// Stand-in for the target toolchain's hex converter (a host program that is not here), for the two
// calls the program makes: "-b <in> -boot -sci8 -o<out>" writes the input's bytes as the binary
// image, "-a <in> -boot -sci8 -o<out>" writes them as an ASCII-hex boot stream: STX, each byte as
// two upper-case hex digits and a space, ETX. A missing input exits with 1. Mono's argument
// parsing drops the backslash of an unquoted -o.\file, so a name ".file" is taken as "./file".
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Hex2000
{
    static class Program
    {
        static int Main(string[] args)
        {
            string input = args.Length > 1 ? args[1] : string.Empty;
            string output = args.Where(a => a.StartsWith("-o")).Select(a => a.Substring(2).Trim('"')).FirstOrDefault();
            if (!File.Exists(input) || output == null)
            {
                Console.Error.WriteLine("hex2000: cannot read " + input);
                return 1;
            }
            if (output.Length > 1 && output[0] == '.' && output[1] != '.' && output[1] != '/' && output[1] != '\\')
                output = "./" + output.Substring(1);
            byte[] image = File.ReadAllBytes(input);
            if (args[0] == "-b")
            {
                File.WriteAllBytes(output, image);
                return 0;
            }
            var text = new StringBuilder("\x02");
            foreach (byte b in image)
                text.Append(b.ToString("X2")).Append(' ');
            File.WriteAllText(output, text.Append('\x03').ToString());
            return 0;
        }
    }
}
