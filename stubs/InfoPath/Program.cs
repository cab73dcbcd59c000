// The host's part in a run, in place of InfoPath's window: opens the form and does the user's
// actions that standard input names, one a line:
//   click CONTROL [XPATH]   click a button (XPATH: the row the button sits in)
//   set XPATH VALUE         type VALUE into the field at XPATH
//   insert XPATH            insert an item into the list that holds the row at XPATH
//   save FILE               save the form's data
using System;

namespace Microsoft.Office.InfoPath
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: InfoPath.exe TEMPLATE.xml FORM.dll");
                return 2;
            }
            XmlForm form = XmlForm.Open(args[0], args[1]);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new char[] { ' ' }, 3);
                try
                {
                    switch (words[0])
                    {
                        case "click":
                            form.Click(words[1], words.Length > 2 ? words[2] : null);
                            break;
                        case "set":
                            form.Change(words[1], words.Length > 2 ? words[2] : string.Empty);
                            break;
                        case "insert":
                            form.Insert(words[1]);
                            break;
                        case "save":
                            form.Save(words[1]);
                            break;
                        case "":
                            break;
                        default:
                            Console.Error.WriteLine("unknown action: " + line);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(line + ": " + e);
                }
            }
            return 0;
        }
    }
}
