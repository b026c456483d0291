// Stand-in for Plugin.XamarinFormsSaveOpenPDFPackage (not served by any registry here): only the
// members the app calls. SaveAndView writes the file to a temporary folder, prints its path and
// keeps it in CrossXamarinFormsSaveOpenPDFPackage.Saved; nothing is opened.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.XamarinFormsSaveOpenPDFPackage
{
    public static class CrossXamarinFormsSaveOpenPDFPackage
    {
        public static SaveOpenPdfStandIn Current { get; } = new SaveOpenPdfStandIn();

        /// <summary>Paths of the files saved, in order.</summary>
        public static readonly List<string> Saved = new List<string>();
    }

    public enum PDFOpenContext
    {
        InApp
    }

    public class SaveOpenPdfStandIn
    {
        public async Task SaveAndView(string fileName, string contentType, MemoryStream stream, PDFOpenContext context)
        {
            string folder = Path.Combine(Path.GetTempPath(), "PelbeRen.SavedFiles");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, fileName);
            await File.WriteAllBytesAsync(path, stream.ToArray());
            lock (CrossXamarinFormsSaveOpenPDFPackage.Saved)
                CrossXamarinFormsSaveOpenPDFPackage.Saved.Add(path);
            Console.WriteLine($"[SaveOpenPDF] Saved and shown ({contentType}): {path}");
        }
    }
}
