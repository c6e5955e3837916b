/*
 * Works out facts about a file from its extension alone: its MIME type, its open-dialog filter
 * text and its shell icon. The constructor takes the extension once, and every check compares it,
 * ignoring case, against a fixed list. Icons are cached per extension in a static dictionary
 * shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Interop;

using Microsoft.Win32.SafeHandles;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Drawing;

namespace CloudFileServer.Lib
{
    class FileManager
    {
        /// <summary>
        /// Keyed by the extension exactly as given, so ".PNG" and ".png" get separate entries.
        /// </summary>
        private static Dictionary<string, ImageSource> IconCache = new Dictionary<string, ImageSource>();
        
        public FileManager(string fileName)
        {
            // Includes the leading dot, or is empty when the name has none.
            this.Extension = Path.GetExtension(fileName);
        }

        private string Extension
        {
            get;
            set;
        }

        public string GetContentType()
        {
            // Checks run in order and the first match wins; unknown extensions fall back to
            // generic binary.
            if (this.IsJpeg())
                return "image/jpeg";
            else if (this.IsPng())
                return "image/png";
            else if (this.IsText())
                return "text/plain";
            else if (this.IsCsv())
                return "text/csv";
            else if (this.IsWord())
                return "application/msword";
            else if (this.IsExcel())
                return "application/vnd.ms-excel";
            else if (this.IsPowerPoint())
                return "application/vnd.ms-powerpoint";
            else if (this.IsPdf())
                return "application/pdf";
            else
                return "application/octet-stream";
        }

        public ImageSource GetIcon()
        {
            string tempFileName = null;
            try
            {
                if (!IconCache.ContainsKey(this.Extension))
                {
                    // GetTempFileName creates an empty file; renaming it to carry the extension
                    // lets the system return the icon registered for that extension.
                    string temFilePath = Path.GetTempFileName();
                    tempFileName = temFilePath + this.Extension;
                    File.Move(temFilePath, tempFileName);
                    
                    Icon icon = Icon.ExtractAssociatedIcon(tempFileName);
                    IconCache.Add(this.Extension, Imaging.CreateBitmapSourceFromHIcon(
                        icon.Handle,
                        new Int32Rect(0, 0, icon.Width, icon.Height), 
                        BitmapSizeOptions.FromEmptyOptions()));
                    // The bitmap source is built from the handle before the icon is disposed.
                    icon.Dispose();
               }
                return IconCache[this.Extension];
            }
            finally
            {
                // Set only once the rename has happened, so the renamed temp file is removed
                // whether or not icon extraction succeeds; a cache hit creates no file.
                if (tempFileName != null)
                    File.Delete(tempFileName);
            }
        }

        public string GetFilter()
        {
            // JPEG and PNG share one image filter; each string is a label, a bar, then
            // semicolon-separated patterns.
            if (this.IsJpeg() || this.IsPng())
                return "イメージ|*.jpg;*.jpeg;*.png";
            else if (this.IsText())
                return "テキスト|*.txt";
            else if (this.IsCsv())
                return "CSV|*.csv";
            else if (this.IsWord())
                return "ワード|*.doc;*.docx";
            else if (this.IsExcel())
                return "エクセル|*.xls;*.xlsx";
            else if (this.IsPowerPoint())
                return "パワーポイント|*.ppt;*.pptx";
            else if (this.IsPdf())
                return "PDF|*.pdf";
            else
                return "すべてのファイル|*.*";
        }

        public bool IsJpeg()
        {
            return this.Is(new string[] {".jpeg", ".jpg"});
        }

        public bool IsPng()
        {
            return this.Is(new string[] { ".png" });
        }

        public bool IsText()
        {
            return this.Is(new string[] { ".txt" });
        }

        public bool IsCsv()
        {
            return this.Is(new string[] { ".csv" });
        }

        public bool IsWord()
        {
            return this.Is(new string[] { ".doc", ".docx" });
        }

        public bool IsExcel()
        {
            return this.Is(new string[] { ".xls", ".xlsx" });
        }

        public bool IsPowerPoint()
        {
            return this.Is(new string[] { ".ppt", ".pptx" });
        }

        public bool IsPdf()
        {
            return this.Is(new string[] { ".pdf" });
        }

        public bool IsExe()
        {
            // ".bat" counts as executable here as well.
            return this.Is(new string[] { ".exe", ".bat" });
        }

        private bool Is(params string[] exts)
        {
            foreach (string ext in exts)
            {
                // Ordinal, case-insensitive match, so ".JPG" counts as JPEG.
                if (this.Extension.Equals(ext, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
