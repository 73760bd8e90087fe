/*
 * Runs the list view's item commands against the package and entry lists held in a shared
 * LibraryStore: copy identifiers, save as PNG, save with DDS restore, extract raw data, mark or
 * unmark deleted, and select all. Each selected list index is used directly as an index into
 * Store.DisplayedEntriesInternal, so the rows must line up with that array. A single selection
 * goes through a reused save-file dialog. Several selections go through a folder dialog and a loop
 * that names each file from the entry's type, group and instance. Conversions run through
 * ConvertToImage, which returns null on failure. A successful single save sets Store.LastSavePath,
 * which later dialogs start in.
 */
using ImageViewer.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using SeldaZa.Windows.Forms;
using Sims4.GameData;
using Sims4.GameData.Resources;

namespace ImageViewer
{
    

    /// <summary>
    /// Holds no entry data of its own; it reads and writes entries through Store and takes the
    /// current selection from SourceControl.
    /// </summary>
    class LibraryCommands
    {
        /// <summary>
        /// Created on the first DDS conversion with restore set, then reused for later calls.
        /// </summary>
        DDSLoader ddsLoader;
        /// <summary>
        /// Created by InitSaveImageFileDialog on first use and kept, so later saves reopen the same
        /// dialog.
        /// </summary>
        SaveFileDialog saveImageFileDialog;
        /// <summary>
        /// Created by InitSaveFileDialog on first use and kept for later raw extracts.
        /// </summary>
        SaveFileDialog saveFileDialog;

        /// <summary>
        /// The list view supplies both the selection and, through FindForm, the owner form for
        /// every dialog and message box.
        /// </summary>
        public LibraryCommands(ListView sourceControl,LibraryStore store)
        {
            this.SourceControl = sourceControl;
            this.Store = store;
        }

        ListView SourceControl { get; }
        LibraryStore Store { get; }

        public void ItemsCopyNameAction()
        {
            CopySelectedItemsName();
        }

        public void ItemsConvertAction()
        {
            ConvertSelectedItemsToPNG();
        }

        /// <summary>
        /// Same path as ItemsConvertAction but with restore set, so DDS entries may come from
        /// DDSLoader's better image, and batch files of restored instances get a suffix.
        /// </summary>
        public void ItemsRestoreAction()
        {
            ConvertSelectedItemsToPNG(true);
        }
        /// <summary>
        /// Removes each selected entry from the deleted set. It returns at once when nothing was
        /// ever deleted, and Dictionary.Remove ignores entries that were never marked.
        /// </summary>
        public void ItemsUnDeleteAction()
        {
            if(Store.DeletedEntriesInternal == null)
            {
                return;
            }
            // BeginUpdate and EndUpdate keep the list view from redrawing while the loop runs.
            SourceControl.BeginUpdate();
            // The selection count is read once into i, and j walks the selected indices in order.
            for (int i = SourceControl.SelectedIndices.Count, j = 0; j < i; j++)
            {
                int index = SourceControl.SelectedIndices[j];
                var item = Store.DisplayedEntriesInternal[index];
                Store.DeletedEntriesInternal.Remove(item);
            }
            SourceControl.EndUpdate();

        }
        /// <summary>
        /// Marks each selected entry as deleted and creates the set on first use; marking an entry
        /// twice just stores true again.
        /// </summary>
        public void ItemsDeleteAction()
        {
            if (Store.DeletedEntriesInternal == null)
            {
                Store.DeletedEntriesInternal = new System.Collections.Generic.Dictionary<Sims4.GameData.Package.IndexEntry, bool>();
            }
            SourceControl.BeginUpdate();
            for (int i = SourceControl.SelectedIndices.Count, j = 0; j < i; j++)
            {
                int index = SourceControl.SelectedIndices[j];
                var item = Store.DisplayedEntriesInternal[index];
                Store.DeletedEntriesInternal[item] = true;
            }
            SourceControl.EndUpdate();

        }

        /// <summary>
        /// Selects every displayed row by index. It does nothing when the list view allows only one
        /// selection or no entries are displayed.
        /// </summary>
        public void SelectAllAction()
        {
            if(SourceControl.MultiSelect)
            {
                if (Store.DisplayedEntriesInternal != null && Store.DisplayedEntriesInternal.Length > 0)
                {
                    SourceControl.BeginUpdate();
                    for (int i = Store.DisplayedEntriesInternal.Length, j = 0; j < i; j++)
                    {
                        SourceControl.SelectedIndices.Add(j);
                    }
                    SourceControl.EndUpdate();
                }
                
            }
            
        }

        public void ItemsExtract()
        {
            ExtractSelectedItems();
        }

        /// <summary>
        /// Returns null until InitSaveImageFileDialog has run at least once.
        /// </summary>
        SaveFileDialog SaveImageFileDialog
        {
            get { return saveImageFileDialog; }
        }
        /// <summary>
        /// Returns null until InitSaveFileDialog has run at least once.
        /// </summary>
        SaveFileDialog SaveFileDialog
        {
            get { return saveFileDialog; }
        }
        /// <summary>
        /// Copies one lowercase hex identifier per selected entry, in group!instance.type order;
        /// type 0x12, group 0 and instance 0x5 give 0x00000000!0x0000000000000005.0x00000012.
        /// </summary>
        void CopySelectedItemsName()
        {
            // Clipboard.SetText rejects an empty string, so nothing is copied when no row is
            // selected.
            if (SourceControl.SelectedIndices.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < SourceControl.SelectedIndices.Count; i++)
                {
                    var item = Store.DisplayedEntriesInternal[SourceControl.SelectedIndices[i]];
                    sb.AppendLine(string.Format("0x{1:x8}!0x{2:x16}.0x{0:x8}", item.mType, item.mGroup, item.FullInstance));
                }
                // TrimEnd drops the line break that AppendLine left after the last identifier.
                System.Windows.Forms.Clipboard.SetText(sb.ToString().TrimEnd());
            }
        }
        /// <summary>
        /// Sets the shared PNG dialog's filter, starting folder and suggested name for the current
        /// entry. Store.SelectedEntry must have a value, or .Value throws.
        /// </summary>
        void InitSaveImageFileDialog()
        {
            if (saveImageFileDialog == null)
            {
                saveImageFileDialog = new SaveFileDialog() { Filter = Strings.Filter_PNGImages };
            }
            saveImageFileDialog.Filter = Strings.Filter_PNGImages;
            if (!string.IsNullOrWhiteSpace(Store.LastSavePath))
            {
                saveImageFileDialog.InitialDirectory = Store.LastSavePath;
            }
            var item = Store.SelectedEntry.Value;
            // The suggested name uses uppercase hex with an underscore before the type; group 0,
            // instance 0x5 and type 0x12 give 0x00000000!0x0000000000000005_0x00000012.
            saveImageFileDialog.FileName = string.Format("0x{0:X8}!0x{1:X16}_0x{2:X8}", item.mGroup, item.FullInstance, item.mType);
        }

        /// <summary>
        /// Saves the selected entry as one PNG file chosen by the user. It needs both a selected
        /// entry and a loaded preview image, and skips deleted records and non-image types without
        /// any message.
        /// </summary>
        void ConvertSelectedItemToPNG(bool restore = false)
        {
            if (Store.SelectedEntryInternal.HasValue && Store.SelectedEntryImage != null)
            {
                InitSaveImageFileDialog();
                Form form = SourceControl.FindForm();
                if (saveImageFileDialog.ShowDialog(form) == DialogResult.OK)
                {
                    Sims4.GameData.Package.IndexEntry selectedEntry;
                    if (!Store.SelectedEntryInternal.HasValue)
                    {
                        var si = SourceControl.SelectedIndices.Count > 0 ? SourceControl.SelectedIndices[0] : -1;
                        selectedEntry = Store.DisplayedEntriesInternal[si];
                    }
                    else
                    {
                        selectedEntry = Store.SelectedEntryInternal.Value;
                    }
                    if (selectedEntry.mnCompressionType != Package.CompressionType.DeletedRecord && ImageUtility.IsImage(selectedEntry.mType))
                    {
                        bool error = false;
                        // Passing null for the restored list means nothing is recorded. The image
                        // is disposed once it has been saved or the save has failed.
                        using (Image image = ConvertToImage(ref selectedEntry, null, restore))
                        {
                            if (image != null)
                            {
                                try
                                {
                                    image.Save(saveImageFileDialog.FileName, System.Drawing.Imaging.ImageFormat.Png);
                                }
                                catch
                                {
                                    error = true;
                                }
                            }
                            else
                            {
                                error = true;
                            }
                        }

                        // Both a null image and a failed Save reach the error message. Only a
                        // successful save moves LastSavePath to the chosen folder.
                        if (error)
                        {
                            MessageBox.Show(SourceControl.FindForm(), Strings.Msg_ImageNotSaved, Strings.Msg_ImageNotSaved_Title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        else
                        {
                            Store.LastSavePath = Path.GetDirectoryName(saveImageFileDialog.FileName);
                        }
                    }
                    

                }
            }
        }

        /// <summary>
        /// With one selected row this uses the single-file dialog. With more, it asks for a folder
        /// and writes each convertible entry into it under its identifier name.
        /// </summary>
        void ConvertSelectedItemsToPNG(bool restore = false)
        {
            int count = SourceControl.SelectedIndices.Count;
            if (count > 0)
            {
                if (count == 1)
                {
                    ConvertSelectedItemToPNG(restore);
                }
                else
                {
                    SelectFolderDialog saveFolderDialog = new SelectFolderDialog();
                    if (!string.IsNullOrWhiteSpace(Store.LastSavePath))
                    {
                        saveFolderDialog.InitialDirectory = Store.LastSavePath;
                    }
                    Form form = SourceControl.FindForm();
                    // The wait cursor is set, and DoEvents lets the form repaint before the folder
                    // dialog opens. The cursor is reset after the dialog whether or not a folder
                    // was chosen.
                    form.Cursor = Cursors.WaitCursor;
                    Application.DoEvents();
                    if (saveFolderDialog.ShowDialog(form) == DialogResult.OK)
                    {
                        Application.DoEvents();
                        // Holds the instances whose DDS image was restored. Later entries with the
                        // same instance are skipped, so each restored instance is written only
                        // once.
                        List<ulong> restoredDDS = new List<ulong>();
                        string folder = saveFolderDialog.SelectedPath;
                        bool error = false;
                        string format = "0x{1:x8}!0x{2:x16}.0x{0:x8}";
                        List<string> errorsList = new List<string>();
                        string restauradoPrefix = Strings.restaured;
                        // Entries are handled in blocks of 500, with a forced GC.Collect after
                        // each block; 1200 selections give the blocks 0–499, 500–999 and
                        // 1000–1199.
                        for (int c = 0; c < count; c += 500)
                        {
                            for (int i = c; i < Math.Min(c + 500, count); i++)
                            {
                                var item = Store.DisplayedEntriesInternal[SourceControl.SelectedIndices[i]];
                                // Deleted records, non-image types and instances already restored
                                // are skipped, and none of them counts as an error.
                                if (item.mnCompressionType != Package.CompressionType.DeletedRecord && ImageUtility.IsImage(item.mType) && restoredDDS.IndexOf(item.FullInstance) == -1)
                                {
                                    using (Image image = ConvertToImage(ref item, restoredDDS, restore))
                                    {
                                        if (image != null)
                                        {
                                            try
                                            {
                                                string idstring;
                                                string fileNameFormat;
                                                // This check runs after ConvertToImage, so an
                                                // instance just recorded gets " - " plus
                                                // Strings.restaured before .png; type 0xb51a00E2,
                                                // group 0 and instance 0x5 give
                                                // 0x00000000!0x0000000000000005.0xb51a00e2 - (that
                                                // text).png.
                                                if (item.mType == 0xb51a00E2 && restoredDDS.IndexOf(item.FullInstance) != -1)
                                                {
                                                    fileNameFormat = format + " - " + restauradoPrefix + ".png";
                                                }
                                                else
                                                {
                                                    fileNameFormat = format + ".png";
                                                }
                                                idstring = string.Format(fileNameFormat, item.mType, item.mGroup, item.FullInstance);
                                                string filePath = Path.Combine(folder, idstring);
                                                image.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);
                                            }
                                            catch
                                            {
                                                // A failure is recorded by its identifier, and the
                                                // loop goes on with the next entry.
                                                error = true;
                                                errorsList.Add(string.Format(format, item.mType, item.mGroup, item.FullInstance));
                                            }
                                        }
                                        else
                                        {
                                            error = true;
                                            errorsList.Add(string.Format(format, item.mType, item.mGroup, item.FullInstance));
                                        }
                                    }
                                }
                            }
                            GC.Collect();
                        }
                        // The message lists at most ten failed identifiers, one per line, and adds
                        // "..." when there are more; twelve failures show the first ten, then
                        // "...".
                        if (error)
                        {
                            string errorsToShow = "";
                            if (errorsList.Count > 0)
                            {
                                errorsToShow = "\r\n\r\n" + Strings.List + "\r\n" + string.Join(",\r\n", errorsList.Count <= 10 ? errorsList : errorsList.Take(10)); 
                                if (errorsList.Count > 10)
                                {
                                    errorsToShow += "\r\n...";
                                }
                            }

                            System.Windows.Forms.MessageBox.Show(form, Strings.Msg_ImagesNotSaved + errorsToShow, Strings.Msg_ImageNotSaved_Title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }

                    }
                    form.ResetCursor();
                }
            }

        }

        /// <summary>
        /// Sets the raw-extract dialog's filter to the entry's image format followed by all files,
        /// plus the last save folder and a suggested name. Both Store.SelectedEntryInternal and
        /// Store.SelectedEntry must have a value.
        /// </summary>
        void InitSaveFileDialog()
        {
            if (saveFileDialog == null)
            {
                saveFileDialog = new SaveFileDialog() { Filter = Strings.Filter_AllFiles };
            }
            saveFileDialog.Filter = Strings.Filter_AllFiles;
            if (!string.IsNullOrWhiteSpace(Store.LastSavePath))
            {
                saveFileDialog.InitialDirectory = Store.LastSavePath;
            }

            var format = ImageUtility.GetImageFormat(Store.SelectedEntryInternal.Value.mType);
            switch (format)
            {
                case Enums.ImageFormat.PNG:
                    saveFileDialog.Filter = Strings.Filter_PNGImages + "|" + Strings.Filter_AllFiles;
                    break;
                case Enums.ImageFormat.JPGAlfa:
                    try
                    {
                        // For type 0xd34bc6de the resource header is read. A null signature
                        // switches the filter to bpi, and the break leaves the whole switch. Any
                        // exception while reading is ignored, and the JPG filter is used instead.
                        if (Store.SelectedEntryInternal.Value.mType == 0xd34bc6de)
                        {
                            string signature;
                            using (var stream = Store.PackageInternal.OpenResource(Store.SelectedEntryInternal.Value))
                            {
                                signature = ImageUtility.ReadImageSignature(stream);
                            }
                            if (signature == null)
                            {
                                saveFileDialog.Filter = string.Format(new CasingStringFormat(), Strings.Filter_CUSTOMImages, "bpi") + "|" + Strings.Filter_AllFiles;
                                break;
                            }
                        }
                    }
                    catch { }
                    saveFileDialog.Filter = Strings.Filter_JPGImages + "|" + Strings.Filter_AllFiles;
                    break;
                case Enums.ImageFormat.DDS:
                    saveFileDialog.Filter = Strings.Filter_DDSImages + "|" + Strings.Filter_AllFiles;
                    break;
                case Enums.ImageFormat.RLE:
                    saveFileDialog.Filter = Strings.Filter_RLEImages + "|" + Strings.Filter_AllFiles;
                    break;
                case Enums.ImageFormat.TGA:
                    saveFileDialog.Filter = string.Format(new CasingStringFormat(), Strings.Filter_CUSTOMImages, "tga") + "|" + Strings.Filter_AllFiles;
                    break;
                case Enums.ImageFormat.BMP:
                    saveFileDialog.Filter = string.Format(new CasingStringFormat(), Strings.Filter_CUSTOMImages, "bmp") + "|" + Strings.Filter_AllFiles;
                    break;
                default:
                    // Unknown formats keep the all-files filter set above.
                    break;

            }

            var item = Store.SelectedEntry.Value;
            // Same uppercase group!instance_type name as the PNG dialog.
            saveFileDialog.FileName = string.Format("0x{0:X8}!0x{1:X16}_0x{2:X8}", item.mGroup, item.FullInstance, item.mType);
        }

        /// <summary>
        /// Writes the selected entry's resource data, through Package.ExtractResource, into the
        /// chosen file. File.Create replaces any existing file of that name.
        /// </summary>
        void ExtractSelectedItem()
        {
            if (Store.SelectedEntryInternal.HasValue && Store.PackageInternal != null)
            {
                InitSaveFileDialog();
                Form form = SourceControl.FindForm();
                if (saveFileDialog.ShowDialog(form) == DialogResult.OK)
                {
                    bool error = false;
                    try
                    {
                        using (FileStream fs = File.Create(saveFileDialog.FileName))
                        {
                            Store.PackageInternal.ExtractResource(Store.SelectedEntryInternal.Value, fs);
                        }
                    }
                    catch
                    {
                        error = true;
                    }
                    // Any exception from creating the file or extracting the data shows the
                    // message. Success moves LastSavePath to the file's folder.
                    if (error)
                    {
                        MessageBox.Show(form, Strings.Msg_ImageNotSaved, Strings.Msg_ImageNotSaved_Title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    else
                    {
                        Store.LastSavePath = Path.GetDirectoryName(saveFileDialog.FileName);
                    }
                }
            }

        }
        /// <summary>
        /// With several rows selected, only image entries that are not deleted records are written,
        /// each with an extension taken from its image format. A single selection goes to
        /// ExtractSelectedItem, which does not apply this filter.
        /// </summary>
        void ExtractSelectedItems()
        {
            int count = SourceControl.SelectedIndices.Count;
            if (count > 0)
            {
                if(count == 1)
                {
                    ExtractSelectedItem();
                }
                else
                {
                    SelectFolderDialog saveFolderDialog = new SelectFolderDialog();
                    if (!string.IsNullOrWhiteSpace(Store.LastSavePath))
                    {
                        saveFolderDialog.InitialDirectory = Store.LastSavePath;
                    }
                    Form form = SourceControl.FindForm();
                    form.Cursor = Cursors.WaitCursor;
                    Application.DoEvents();
                    // The finally resets the cursor however the work ends. The empty outer catch
                    // ends the command quietly if an exception escapes the per-item handling.
                    try
                    {
                        if (saveFolderDialog.ShowDialog(form) == DialogResult.OK)
                        {
                            Application.DoEvents();
                            List<ulong> restoredDDS = new List<ulong>();
                            string folder = saveFolderDialog.SelectedPath;
                            bool error = false;
                            string format = "0x{1:x8}!0x{2:x16}.0x{0:x8}";
                            List<string> errorsList = new List<string>();
                            // Uses blocks of 500, as in ConvertSelectedItemsToPNG, but with no
                            // GC.Collect between them.
                            for (int c = 0; c < count; c += 500)
                            {
                                for (int i = c; i < Math.Min(c + 500, count); i++)
                                {
                                    var item = Store.DisplayedEntriesInternal[SourceControl.SelectedIndices[i]];
                                    if (item.mnCompressionType != Package.CompressionType.DeletedRecord && ImageUtility.IsImage(item.mType) && restoredDDS.IndexOf(item.FullInstance) == -1)
                                    {
                                        try
                                        {
                                            // The extension is the lowercased enum name, so DDS
                                            // gives .dds and JPGAlfa gives .jpgalfa. Type
                                            // 0xd34bc6de without a signature gives .bpi, and an
                                            // unlisted format throws, so that entry is counted as
                                            // a failure.
                                            string ext = "";
                                            var format2 = ImageUtility.GetImageFormat(item.mType);
                                            switch (format2)
                                            {
                                                case Enums.ImageFormat.PNG:
                                                    ext = "." + Enums.ImageFormat.PNG.ToString().ToLowerInvariant();
                                                    break;
                                                case Enums.ImageFormat.JPGAlfa:
                                                    try
                                                    {
                                                        if (item.mType == 0xd34bc6de)
                                                        {
                                                            string signature;
                                                            using (var stream = Store.PackageInternal.OpenResource(item))
                                                            {
                                                                signature = ImageUtility.ReadImageSignature(stream);
                                                            }
                                                            if (signature == null)
                                                            {
                                                                ext = ".bpi";
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    catch { }
                                                    ext = "." + Enums.ImageFormat.JPGAlfa.ToString().ToLowerInvariant();
                                                    break;
                                                case Enums.ImageFormat.DDS:
                                                    ext = "." + Enums.ImageFormat.DDS.ToString().ToLowerInvariant();
                                                    break;
                                                case Enums.ImageFormat.RLE:
                                                    ext = "." + Enums.ImageFormat.RLE.ToString().ToLowerInvariant();
                                                    break;
                                                case Enums.ImageFormat.BMP:
                                                    ext = "." + Enums.ImageFormat.BMP.ToString().ToLowerInvariant();
                                                    break;
                                                case Enums.ImageFormat.TGA:
                                                    ext = "." + Enums.ImageFormat.TGA.ToString().ToLowerInvariant();
                                                    break;
                                                default:
                                                    throw new NotSupportedException();
                                            }
                                            // For a DDS entry with type 0x12, group 0 and instance
                                            // 0x5, the file is
                                            // 0x00000000!0x0000000000000005.0x00000012.dds in the
                                            // chosen folder.
                                            var idstring = string.Format(format + ext, item.mType, item.mGroup, item.FullInstance);
                                            using (FileStream fs = File.Create(Path.Combine(folder, idstring)))
                                            {
                                                Store.PackageInternal.ExtractResource(item, fs);
                                            }
                                        }
                                        catch
                                        {
                                            error = true;
                                            errorsList.Add(string.Format(format, item.mType, item.mGroup, item.FullInstance));
                                        }

                                    }
                                }
                            }
                            // Same ten-item error summary as the PNG batch.
                            if (error)
                            {
                                string errorsToShow = "";
                                if (errorsList.Count > 0)
                                {
                                    errorsToShow = "\r\n\r\n" + Strings.List + "\r\n" + string.Join(",\r\n", errorsList.Count <= 10 ? errorsList : errorsList.Take(10));
                                    if (errorsList.Count > 10)
                                    {
                                        errorsToShow += "\r\n...";
                                    }
                                }

                                MessageBox.Show(form, Strings.Msg_ImagesNotSaved + errorsToShow, Strings.Msg_ImageNotSaved_Title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }

                        }
                    }
                    catch
                    {

                    }
                    finally
                    {
                        form.ResetCursor();
                    }

                }
            }
        }

        /// <summary>
        /// Decodes an entry into a System.Drawing image by its image format. It returns null for
        /// TGA, BMP, unknown formats and any exception, and callers treat null as a failed save.
        /// With restore set, a better image from DDSLoader replaces the plain one, and its instance
        /// is added to restoredDDS when a list is given.
        /// </summary>
        Image ConvertToImage(ref Sims4.GameData.Package.IndexEntry itemEntry,List<ulong> restoredDDS,bool restore = false)
        {
            // Every exception, out-of-memory included, is caught below and turned into null.
            try
            {
                Enums.ImageFormat format = ImageUtility.GetImageFormat(itemEntry.mType);
                switch (format)
                {
                    case Enums.ImageFormat.DDS:
                        using (var stream = Store.PackageInternal.OpenResource(itemEntry))
                        {
                            
                            if (restore)
                            {
                                if (ddsLoader == null)
                                {
                                    ddsLoader = new DDSLoader(Store);
                                }
                                Image betterImage;
                                // itemEntry is passed by ref, so the loader can change the entry
                                // the caller then uses for naming.
                                Image image = ddsLoader.LoadDDSImage(ref itemEntry, stream, out betterImage);
                                if (betterImage != null)
                                {
                                    image = betterImage;
                                    if (restoredDDS != null)
                                    {
                                        restoredDDS.Add(itemEntry.FullInstance);
                                    }
                                }
                                return image;
                            }
                            else
                            {
                                return Sims4.GameData.Resources.DDSFile.LoadFrom(stream).GetImage();
                            }
                            
                        }
                    case Enums.ImageFormat.PNG:
                        {
                            // This stream is left open because Image.FromStream needs its stream
                            // to stay open as long as the image is used.
                            var stream = Store.PackageInternal.OpenResource(itemEntry);
                            return Image.FromStream(stream);
                        }
                    case Enums.ImageFormat.JPGAlfa:
                        {
                            var stream = Store.PackageInternal.OpenResource(itemEntry);
                            return Sims4.UserData.Utility.LoadImageWithAlpha(stream);
                        }
                    case Enums.ImageFormat.RLE:
                        {
                            var stream = Store.PackageInternal.OpenResource(itemEntry);
                            return RLETexture.LoadFrom(stream).GetImage();
                        }
                    default:
                        return null;
                }
            }
            catch(OutOfMemoryException)
            {
                return null;
            }
            catch(Exception)
            {
                return null;
            }
            
        }
    }
}
