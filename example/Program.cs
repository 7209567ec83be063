/*
 * Drives the SDK from the command line: it lists the printers and selects the first, loads the
 * label file named by the first argument, and fills fields from the name=value arguments. It then
 * saves a PNG preview in the temp folder and prints one copy with automatic roll choice, writing
 * each call's result to the console.
 */
using System;
using System.IO;
using System.Linq;

namespace DYMO.SDK.Example
{
    /// <summary>
    /// Does a COM caller's part: Example label.xml [name=value ...]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            DYMOSDK sdk = new DYMOSDK();
            string[] printers = sdk.GetDymoPrinters();
            Console.WriteLine("Printers: " + string.Join(", ", printers));
            Console.WriteLine("SelectPrinter: " + sdk.SelectPrinter(printers.FirstOrDefault()));
            Console.WriteLine("LoadLabelByPath: " + sdk.LoadLabelByPath(args[0]));
            Console.WriteLine("Objects: " + string.Join(", ", sdk.GetObjectNames()));
            foreach (string field in args.Skip(1))
            {
                // The split stops at the first '=', so "Url=a=b" sets the field Url to "a=b".
                string[] nameValue = field.Split(new[] { '=' }, 2);
                Console.WriteLine("SetField " + nameValue[0] + ": " + sdk.SetField(nameValue[0], nameValue[1]));
            }
            string pngPath = Path.Combine(Path.GetTempPath(), "label.png");
            // An earlier label.png in the temp folder is overwritten, and both streams are closed
            // once the copy ends.
            using (Stream image = sdk.GetLabelImage())
            using (FileStream file = File.Create(pngPath))
                image.CopyTo(file);
            Console.WriteLine("Preview: " + pngPath);
            Console.WriteLine("PrintByCopiesAndRollSelection: " + sdk.PrintByCopiesAndRollSelection(1, ESDKRollSelection.Auto));
        }
    }
}
