/*
 * Windows Forms front end that converts a DjVu file to PDF, TIFF, EPUB, JPG or PNG by running two
 * command-line tools, ddjvu.exe and djvudump.exe, which must sit beside the executable. Opening a
 * file calls OpenDJVU, which finds the page count and uses it to cap the page spinners. Convert
 * checks the input first. For PDF and TIFF it then makes one ddjvu call and counts pages from the
 * tool's verbose stderr. For the other formats it loops over pages, renders each one to a
 * temporary TIFF with ConvertDjVutoTiff and re-encodes it with System.Drawing; EPUB pages are
 * gathered in a temp folder and packed by SharpEpub. Progress lives in the Page_Count and
 * Page_Total fields, and the Stop button's Enabled flag is the cancel signal that the loops and
 * RunProcess poll.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace bravonex
{
    /// <summary>
    /// The form does all of its work on the UI thread and keeps the window responsive by calling
    /// Application.DoEvents from ShowPageCount and RunProcess.
    /// </summary>
    public class ConvertForm : Form
    {
        /// <summary>
        /// Full path of ddjvu, built in the constructor from the startup folder; it renders single
        /// pages and whole documents.
        /// </summary>
        private string ddjvu_path = "";
        /// <summary>
        /// Full path of djvudump; only OpenDJVU runs it, and ReadyProcess checks that it exists.
        /// </summary>
        private string djvudump_path = "";
        /// <summary>
        /// Startup folder, which ends in a backslash once the constructor has run so tool names can
        /// be appended to it.
        /// </summary>
        private string App_Path = "";
        /// <summary>
        /// Pages finished in the current run: reset to 0 for each conversion, raised by the page
        /// loop or by ReadVerbose, and read by ShowPageCount.
        /// </summary>
        private int Page_Count = 0;
        /// <summary>
        /// Pages expected in the current run. It is the divisor for the progress percentage, and
        /// its digit count sets the zero-padding of image file names; 120 pages gives a width of 3,
        /// so page 7 becomes "007".
        /// </summary>
        private decimal Page_Total = 0;
        /// <summary>
        /// Temp path for the djvudump report; it is used only while OpenDJVU runs.
        /// </summary>
        private string Temp_IFF = "";
        /// <summary>
        /// Temp path of the latest single-page TIFF, shared by ConvertDjVutoTiff, the page loop
        /// that reads and deletes it, and the finally block that clears it.
        /// </summary>
        private string Temp_TIFF = "";

        public ConvertForm() 
        {
            InitializeComponent();

            App_Path = Application.StartupPath;
            // Application.StartupPath may lack a trailing separator; adding one lets the tool
            // names be concatenated directly.
            if (!App_Path.EndsWith("\\")) App_Path += "\\";
            ddjvu_path = App_Path + "ddjvu.exe";
            djvudump_path = App_Path + "djvudump.exe";

            // Called once by hand so the range and page-list inputs start disabled, matching the
            // default All pages choice.
            allPagesRadioButton_CheckedChanged(null, null);
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Hands the label text to the shell, which opens it with its default handler.
            Process.Start(linkLabel.Text);
        }

        private void djvuButton_Click(object sender, EventArgs e)
        {
            // Seeds the dialog with the current path so it opens at the file picked last.
            openFileDialog.FileName = djvuTextBox.Text;
            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return;

            djvuTextBox.Text = openFileDialog.FileName;

            // Rerunning the format handler builds a default output path from the new input before
            // the page count is read.
            pdfRadioButton_CheckedChanged(null, null);

            OpenDJVU(djvuTextBox.Text);
        }

        private void outputButton_Click(object sender, EventArgs e)
        {
            // The caption set by pdfRadioButton_CheckedChanged decides the mode: "Save As" picks a
            // single output file, anything else picks a folder for per-page images.
            if (outputButton.Text == "Save As")
            {
                saveFileDialog.FileName = outputTextBox.Text;
                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                    return;

                outputTextBox.Text = saveFileDialog.FileName;
            }
            else
            {
                // Browsing starts at the current output folder if it exists, otherwise at the
                // input file's folder.
                if (System.IO.Directory.Exists(outputTextBox.Text))
                    folderBrowserDialog.SelectedPath = outputTextBox.Text;
                else if (!string.IsNullOrEmpty(djvuTextBox.Text))
                    folderBrowserDialog.SelectedPath = System.IO.Path.GetDirectoryName(djvuTextBox.Text);

                if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
                    return;

                outputTextBox.Text = folderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Shared CheckedChanged handler for all five format buttons; WinForms raises it for the
        /// button being unchecked and for the one being checked, so the last call sees the final
        /// state. It clears the output path and rebuilds it: single-file formats take the input
        /// path with the new extension, and image formats take a folder named after the input file
        /// beside it. Example: C:\books\a.djvu becomes C:\books\a.pdf, or C:\books\a\ for JPG.
        /// </summary>
        private void pdfRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            outputTextBox.Text = "";
            // Whichever single-file format is checked sets the dialog extension and filter, and
            // ChangeExtension then reuses that extension.
            if ((pdfRadioButton.Checked || epubRadioButton.Checked) || tiffRadioButton.Checked)
            {
                if (pdfRadioButton.Checked)
                {
                    saveFileDialog.DefaultExt = "pdf";
                    saveFileDialog.Filter = "PDF Files (*.pdf)|*.pdf";
                }

                if (epubRadioButton.Checked)
                {
                    saveFileDialog.DefaultExt = "epub";
                    saveFileDialog.Filter = "EPUB Files (*.epub)|*.epub";
                }

                if (tiffRadioButton.Checked)
                {
                    saveFileDialog.DefaultExt = "tiff";
                    saveFileDialog.Filter = "TIFF Files (*.tiff;*.tif)|*.tiff;*.tif";
                }

                if (!string.IsNullOrEmpty(djvuTextBox.Text))
                    outputTextBox.Text = System.IO.Path.ChangeExtension(djvuTextBox.Text, saveFileDialog.DefaultExt);

                // convertButton_Click compares this exact caption to choose between file and
                // folder checks, so the two strings must stay in step.
                outputGroupBox.Text = "Output File";
                outputButton.Text = "Save As";
            }
            else
            {
                if (!string.IsNullOrEmpty(djvuTextBox.Text))
                {
                    string path = System.IO.Path.GetDirectoryName(djvuTextBox.Text);
                    // GetDirectoryName keeps the separator for a drive root such as C:\ but not
                    // for other folders, hence the check.
                    if (!path.EndsWith("\\"))
                        path += "\\";
                    outputTextBox.Text = path + System.IO.Path.GetFileNameWithoutExtension(djvuTextBox.Text) + "\\";
                }

                outputGroupBox.Text = "Output Folder (each page to a image file)";
                outputButton.Text = "Browse";
            }
        }

        /// <summary>
        /// Main conversion handler. It validates the paths and the page selection, locks the UI,
        /// runs the chosen conversion and reports the result. Its finally block restores the
        /// controls and deletes temp files on every exit, including when Stop is pressed mid-run.
        /// </summary>
        private void convertButton_Click(object sender, EventArgs e)
        {
            // The trimmed values are written back so later reads of the text boxes match the
            // locals.
            djvuTextBox.Text = djvuTextBox.Text.Trim();
            outputTextBox.Text = outputTextBox.Text.Trim();

            // Both tools must be present before any other check runs.
            if (!ReadyProcess())
                return;

            string in_file = djvuTextBox.Text;
            string out_file = outputTextBox.Text;
            // For folder output, out_path gains a trailing separator below; for EPUB it is later
            // replaced by a temp folder.
            string out_path = outputTextBox.Text;
            
            if (string.IsNullOrEmpty(in_file))
            {
                MessageBox.Show("Please select a DjVu file.", 
                    "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (!System.IO.File.Exists(in_file))
            {
                MessageBox.Show("The DjVu file does not exists.", 
                    "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The group box caption set by the format handler is what tells file output apart from
            // folder output.
            if (outputGroupBox.Text == "Output File")
            {
                if (string.IsNullOrEmpty(out_file))
                {
                    MessageBox.Show("Please input a output file name.", 
                        "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Only invalid path characters are rejected here; whether the target folder exists
                // is not checked.
                if (out_file.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
                {
                    MessageBox.Show("The output file name is invalid.",
                        "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (System.IO.File.Exists(out_file))
                {
                    if (MessageBox.Show("The output file \"" + out_file +
                        "\" already exists, do you want to overwrite it?", 
                        "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        return;

                    // Errors from the delete are swallowed, and the existence check that follows
                    // decides whether to stop.
                    try
                    {
                        System.IO.File.Delete(out_file);
                    }
                    catch{ }

                    if (System.IO.File.Exists(out_file))
                    {
                        MessageBox.Show("Could not overwrite \"" + out_file + "\".",
                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

            }
            else
            {
                if (string.IsNullOrEmpty(out_path))
                {
                    MessageBox.Show("Please input a output folder.", 
                        "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // The trailing separator is written back into the text box so the user sees the
                // normalized folder.
                if (!outputTextBox.Text.EndsWith("\\"))
                    outputTextBox.Text += "\\";
                out_path = outputTextBox.Text;

                if (!System.IO.Directory.Exists(out_path))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(out_path);
                    }
                    catch
                    {
                        MessageBox.Show("Failed to create output folder \"" + out_path + "\"." , 
                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // The folder is checked again after creation, before any output is written
                    // into it.
                    if (!System.IO.Directory.Exists(out_path))
                    {
                        MessageBox.Show("The output folder \"" + out_path + "\" does not exist.", 
                            "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
            }


            // An equal start and end page is allowed and converts a single page.
            if (rangeRadioButton.Checked && (endNumericUpDown.Value < startNumericUpDown.Value))
            {
                MessageBox.Show("The End page must be greater than the Start page.", 
                    "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // A trailing separator lets page file names be appended directly.
            if (!out_path.EndsWith("\\"))
                out_path += "\\";

            
            // Without a range, the span defaults to the spinner bounds, which OpenDJVU set to 1
            // and the document's page count, or 1000 if no count was found.
            decimal Page_Start = startNumericUpDown.Minimum;
            decimal Page_End = endNumericUpDown.Maximum;
            if (rangeRadioButton.Checked)
            {
                Page_Start = startNumericUpDown.Value;
                Page_End = endNumericUpDown.Value;
            }

            List<int> pages = new List<int>();
            multipleTextBox.Text = multipleTextBox.Text.Trim();
            if (multipleRadioButton.Checked)
            {
                // Splits on commas, periods, colons, tabs and spaces; TryParse skips empty and
                // non-numeric pieces.
                string[] multiples = multipleTextBox.Text.Split(new char[] { ',', '.', ':', '\t', ' ' });
                string str = "";
                try
                {
                    foreach (string multiple in multiples)
                    {
                        int i = -1;
                        if (int.TryParse(multiple, out i))
                        {
                            // Keeps pages from Minimum to Maximum, drops duplicates and preserves
                            // the typed order. Example: "12, 2,12,x,5000" with a Maximum of 300
                            // gives 12,2.
                            if ((i >= startNumericUpDown.Minimum) && (i <= endNumericUpDown.Maximum) && !pages.Contains(i))
                                pages.Add(i);
                        }
                    }
                    foreach (int i in pages)
                    {
                        if (str != "")
                            str += ",";
                        str += i.ToString();
                    }
                }
                catch
                {
                    MessageBox.Show("Please input some valid pages, separated by commas, (for example 12,2,36).", 
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (str == "")
                {
                    MessageBox.Show("Please input some pages, separated by commas (for example 12,2,36).", 
                        "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // The cleaned list replaces the typed text, and the PDF/TIFF branch passes this
                // text to ddjvu as its page list.
                multipleTextBox.Text = str;
            }

            //---------------------------

            djvuGroupBox.Enabled = false;
            pageGroupBox.Enabled = false;
            imageGroupBox.Enabled = false;
            formatGroupBox.Enabled = false;
            outputGroupBox.Enabled = false;
            convertButton.Enabled = false;
            closeButton.Enabled = false;
            // Enabling Stop marks the run as active; stopButton_Click disables it again, and the
            // page loop and RunProcess treat a disabled Stop as a cancel request.
            stopButton.Enabled = true;

            progressBar.Value = progressBar.Minimum;
            progressGroupBox.Text = "Progress";

            try
            {
                // Set only by a step that produced output; success is reported only when it is
                // true.
                bool done = false;

                // Snapshot of files matching the output name plus ".*", taken before ddjvu runs,
                // so that after a stopped PDF run the new files can be told apart from ones that
                // already existed. If the listing fails, it stays null.
                FileInfo[] files = null;
                if ((pdfRadioButton.Checked || tiffRadioButton.Checked))
                {
                    try
                    {
                        DirectoryInfo folder = new DirectoryInfo(System.IO.Path.GetDirectoryName(out_file));
                        files = folder.GetFiles(System.IO.Path.GetFileName(out_file) + ".*");
                    }
                    catch { }
                }

                try
                {
                    Page_Count = 0;
                    // Inclusive count; pages 3 to 7 gives 5.
                    Page_Total = Page_End - Page_Start + 1;
                    // For a page list, the loop runs over list positions 1..Count instead, and
                    // pages[i - 1] maps each position back to its page number.
                    if (multipleRadioButton.Checked)
                    {
                        Page_Total = pages.Count;
                        Page_Start = 1;
                        Page_End = pages.Count;
                    }


                    //--- goto pdf

                    if (pdfRadioButton.Checked || tiffRadioButton.Checked)
                    {
                        #region ddjvu
                        try
                        {
                            string pages_out = "";
                            string format_out = "";

                            if (pdfRadioButton.Checked)
                                format_out = "-format=pdf";

                            if (tiffRadioButton.Checked)
                                format_out = "-format=tiff";

                            // With All pages no -page option is passed, so ddjvu converts the
                            // whole document.
                            if (rangeRadioButton.Checked)
                                pages_out = "-page=" + startNumericUpDown.Value.ToString() + "-" + endNumericUpDown.Value.ToString();
                            if (multipleRadioButton.Checked)
                                pages_out = "-page=" + multipleTextBox.Text;

                            // Runs in verbose mode, so RunProcess reads stderr line by line,
                            // counts pages through ReadVerbose and kills the tool if Stop is
                            // pressed.
                            RunProcess(ddjvu_path,
                                " -verbose " + format_out + " -skip " + pages_out + " -quality=" + qualityNumericUpDown.Value.ToString() +
                                " \"" + in_file + "\" \"" + out_file + "\"", true);

                            // Output smaller than 1024 bytes counts as a failed conversion and is
                            // removed.
                            if (System.IO.File.Exists(out_file))
                            {
                                done = true;

                                try
                                {
                                    FileInfo tmp = new FileInfo(out_file);
                                    if (tmp.Length < 1024)
                                    {
                                        done = false;
                                        try
                                        {
                                            System.IO.File.Delete(out_file);
                                        }
                                        catch { }
                                    }
                                }
                                catch { }
                            }
                        }
                        catch
                        {
                        }
                        #endregion
                    }
                    else
                    {
                        //--- goto image list

                        if (jpgRadioButton.Checked || pngRadioButton.Checked)
                        {
                            int page = 0;

                            // Pre-scan for image files that already exist: a single prompt covers
                            // all of them. No ends the run, and Yes stops the scan and goes on.
                            for (int i = (int)Page_Start; i <= Page_End; i++)
                            {
                                page = i;
                                if (multipleRadioButton.Checked)
                                    page = pages[i - 1];
                                string pic_format = ".jpg";
                                if (pngRadioButton.Checked)
                                    pic_format = ".png";

                                // Builds the same name as page_name in the output loop, for
                                // example "page - 007.jpg" for page 7 of 120.
                                if (System.IO.File.Exists(out_path + "page" + " - " + page.ToString().PadLeft(Page_Total.ToString().Length, '0') + pic_format))
                                {
                                    if (MessageBox.Show("Some output files already exists, do you want to overwrite it?", 
                                        "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                                        return;
                                    break;
                                }
                            }
                        }

                        //--- goto epub

                        if (epubRadioButton.Checked)
                        {
                            // A temp folder name is built from a temp file name minus ".tmp", and
                            // the empty temp file is deleted. If a folder with that name already
                            // exists, about 100 more names are tried before giving up.
                            out_path = System.IO.Path.GetTempFileName();
                            System.IO.File.Delete(out_path);
                            out_path = out_path.Replace(".tmp", "");
                            int j = 0;
                            while (System.IO.Directory.Exists(out_path))
                            {
                                j++;
                                out_path = System.IO.Path.GetTempFileName();
                                System.IO.File.Delete(out_path);
                                out_path = out_path.Replace(".tmp", "");
                                if (j > 100)
                                    break;
                            }

                            if (System.IO.Directory.Exists(out_path))
                            {
                                MessageBox.Show("Failed to get temp folder.", 
                                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                            // The trailing separator lets "images\" and the page names be appended
                            // directly.
                            if (!out_path.EndsWith("\\"))
                                out_path += "\\";

                            try
                            {
                                System.IO.Directory.CreateDirectory(out_path);
                                // "images" is also the name handed to SharpEpub as ImageFolder, so
                                // both places must match.
                                System.IO.Directory.CreateDirectory(out_path + "images\\");
                            }
                            catch
                            {
                            }
                            if (!System.IO.Directory.Exists(out_path) || !System.IO.Directory.Exists(out_path + "images\\"))
                            {
                                MessageBox.Show("Failed to create temp folder.", 
                                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                        }

                        //--- output

                        for (int i = (int)Page_Start; i <= Page_End; i++)
                        {
                            // Checked before each page, so Stop takes effect between pages; the
                            // return still runs the finally block.
                            if (!stopButton.Enabled)
                                return;

                            int page = i;
                            if (multipleRadioButton.Checked)
                                page = pages[i - 1];

                            // Renders one page to Temp_TIFF. False means ddjvu produced nothing
                            // usable; the page is then skipped but still counted.
                            if (ConvertDjVutoTiff(in_file, page))
                            {
                                // Zero-padding to the digit count of Page_Total keeps the names in
                                // page order; page 45 of 120 gives "page - 045".
                                string page_name = "page" + " - " + page.ToString().PadLeft(Page_Total.ToString().Length, '0');

                                if (jpgRadioButton.Checked)
                                {
                                    try
                                    {
                                        // The using block releases the bitmap's hold on the TIFF
                                        // so the file can be deleted afterwards.
                                        using (System.Drawing.Bitmap myBitmap = new System.Drawing.Bitmap(Temp_TIFF))
                                        {
                                            myBitmap.Save(System.IO.Path.GetFullPath(out_path + page_name + ".jpg"), ImageFormat.Jpeg);
                                            done = true;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                if (pngRadioButton.Checked)
                                {
                                    try
                                    {
                                        using (System.Drawing.Bitmap myBitmap = new System.Drawing.Bitmap(Temp_TIFF))
                                        {
                                            myBitmap.Save(System.IO.Path.GetFullPath(out_path + page_name + ".png"), ImageFormat.Png);
                                            done = true;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                if (epubRadioButton.Checked)
                                {
                                    try
                                    {
                                        using (Bitmap myBitmap = new System.Drawing.Bitmap(Temp_TIFF))
                                        {
                                            // The image goes under images\ and the page HTML sits
                                            // in the folder root, so the relative src in the HTML,
                                            // with a URL's slash, points at the image.
                                            string image_file = @"images\" + page_name + ".jpg";
                                            myBitmap.Save(System.IO.Path.GetFullPath(out_path + image_file), ImageFormat.Jpeg);

                                            // One minimal HTML page per image; the src with
                                            // forward slashes resolves relative to the page file
                                            // in the folder root.
                                            string input = "<html><title>" + page_name + "</title><body><img src=\"" + image_file.Replace('\\', '/') + "\" style=\"height:100%\" /></body></html>";
                                            System.IO.File.WriteAllText(out_path + page_name + ".html", input);
                                            done = true;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            // Each page's TIFF is deleted right after use, so temp files do not
                            // build up over a long run.
                            if ((!string.IsNullOrEmpty(Temp_TIFF)) && System.IO.File.Exists(Temp_TIFF))
                            {
                                try
                                {
                                    System.IO.File.Delete(Temp_TIFF);
                                }
                                catch { }
                            }
                            // Counted whether or not the page succeeded, so progress reaches
                            // Page_Total even when pages are skipped.
                            Page_Count++;
                            ShowPageCount();
                        }
                        // done was set by each page that was saved; per-page failures are
                        // swallowed, so a run that saved no page shows no success.
                    }
                }
                catch
                {
                    // Catches failures the inner try blocks do not swallow; the finally block
                    // still restores the form.
                    MessageBox.Show("Failed to convert image.", 
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                //--- convert ok

                if (epubRadioButton.Checked)
                {
                    try
                    {
                        // The EPUB is built from the temp folder, searched with AllDirectories,
                        // and written to out_file. "images" is named as the image folder to match
                        // where the loop saved the pictures.
                        SharpEpub.Epub mEpub = new SharpEpub.Epub(out_path, SharpEpub.TocOptions.None);
                        mEpub.Metadata.Language = "en-US";
                        // The date uses the local short date format.
                        mEpub.Metadata.Date = DateTime.Now.ToShortDateString();
                        mEpub.Structure.Directories.ImageFolder = "images";
                        mEpub.DirectorySearchOption = System.IO.SearchOption.AllDirectories;
                        mEpub.BuildToFile(out_file);
                    }
                    catch
                    {
                        MessageBox.Show("Failed to create Epub file.", 
                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                //--- convert and no stop

                if (stopButton.Enabled)
                {
                    // Success is reported only when the run was not stopped and at least one
                    // output was written; otherwise the form just resets.
                    if (done)
                    {
                        progressBar.Value = progressBar.Maximum;

                        if (pdfRadioButton.Checked || epubRadioButton.Checked || tiffRadioButton.Checked)
                            MessageBox.Show("Output file has be successfully created.", 
                                "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        else
                            MessageBox.Show("Output files have be successfully created.", 
                                "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }

                //--- pdf conversion stopped, so there may be temp files to delete.
                if (!stopButton.Enabled && pdfRadioButton.Checked)
                {
                    // Every file that matches the output name plus an extension and was not in the
                    // earlier snapshot is offered for deletion, with one prompt per file.
                    DirectoryInfo folder = new DirectoryInfo(System.IO.Path.GetDirectoryName(out_file));
                    FileInfo[] new_files = folder.GetFiles(System.IO.Path.GetFileName(out_file) + ".*");
                    foreach (FileInfo new_file in new_files)
                    {
                        bool flag = false;
                        // A null snapshot means every match counts as new.
                        if (files != null)
                        {
                            foreach (FileInfo file in files)
                            {
                                if (file.FullName == new_file.FullName)
                                {
                                    flag = true;
                                    break;
                                }
                            }
                        }
                        if (!flag)
                        {
                            if (MessageBox.Show("There have a temp file \"" + new_file.FullName + "\", do you delete it?",
                                "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                try
                                {
                                    System.IO.File.Delete(new_file.FullName);
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, including early returns inside the try, so the form is
                // unlocked and Stop is disabled again.
                djvuGroupBox.Enabled = true;
                pageGroupBox.Enabled = true;
                imageGroupBox.Enabled = true;
                formatGroupBox.Enabled = true;
                outputGroupBox.Enabled = true;
                convertButton.Enabled = true;
                closeButton.Enabled = true;
                stopButton.Enabled = false;

                progressBar.Value = progressBar.Minimum;
                progressGroupBox.Text = "Progress";

                // Temp_TIFF is cleared here so the next run does not start with an old path.
                if ((!string.IsNullOrEmpty(Temp_TIFF)) && System.IO.File.Exists(Temp_TIFF))
                {
                    try
                    {
                        System.IO.File.Delete(Temp_TIFF);
                    }
                    catch { }
                    Temp_TIFF = "";
                }

                // For EPUB, out_path was replaced by the temp folder, which is removed here along
                // with its contents.
                if (epubRadioButton.Checked && (!string.IsNullOrEmpty(out_path)) && System.IO.Directory.Exists(out_path))
                {
                    try
                    {
                        System.IO.Directory.Delete(out_path, true);
                    }
                    catch { }
                }
            }
            
            //---------------------------
        }

        /// <summary>
        /// Shared handler for the three page-mode buttons: the start and end spinners are active
        /// only in range mode, and the list box only in page-list mode.
        /// </summary>
        private void allPagesRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            startNumericUpDown.Enabled = (rangeRadioButton.Enabled && rangeRadioButton.Checked);
            endNumericUpDown.Enabled = startNumericUpDown.Enabled;
            multipleTextBox.Enabled = (multipleRadioButton.Enabled && multipleRadioButton.Checked);
        }

        /// <summary>
        /// Renders one page of the file to a new temp TIFF with ddjvu. It returns true only when
        /// the result exists and is larger than 1024 bytes; otherwise the file is deleted.
        /// Temp_TIFF keeps the path so the caller can read the image and then delete it.
        /// </summary>
        private bool ConvertDjVutoTiff(string file, int page)
        {
            // GetTempFileName creates an empty .tmp file. That file is deleted and its name reused
            // with a .tiff extension, and any old file with that name is removed before ddjvu
            // writes.
            Temp_TIFF = System.IO.Path.GetTempFileName();
            System.IO.File.Delete(Temp_TIFF);
            Temp_TIFF = Temp_TIFF.Replace(".tmp", ".tiff");
            
            if (System.IO.File.Exists(Temp_TIFF))
            {
                try
                {
                    System.IO.File.Delete(Temp_TIFF);
                }
                catch { }
            }

            bool flag = false;

            try
            {
                // Not verbose, so RunProcess waits for the tool to exit; the stderr text it
                // returns is ignored here.
                RunProcess(ddjvu_path,
                    " -format=tiff -skip -page=" + page.ToString() + " -quality=" + qualityNumericUpDown.Value.ToString() + 
                    " \"" + file + "\" \"" + Temp_TIFF + "\"");

                if (System.IO.File.Exists(Temp_TIFF))
                {
                    try
                    {
                        FileInfo tmp = new FileInfo(Temp_TIFF);
                        if (tmp.Length > 1024)
                            flag = true;
                    }
                    catch { }
                }
            }
            catch { }

            if ((!flag) && System.IO.File.Exists(Temp_TIFF))
            {
                try
                {
                    System.IO.File.Delete(Temp_TIFF);
                }
                catch { }
            }
            
            return flag;
        }

        /// <summary>
        /// Each missing tool gets its own message and makes this return false, which aborts both
        /// opening a file and converting.
        /// </summary>
        private bool ReadyProcess()
        {
            if (!System.IO.File.Exists(ddjvu_path))
            {
                MessageBox.Show("Cannot find ddjvu, please re-install this software.", 
                    "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            if (!System.IO.File.Exists(djvudump_path))
            {
                MessageBox.Show("Cannot find djvudump, please re-install this software.", 
                    "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pulls the next page marker from ddjvu verbose text. It finds "-------- page " (14
        /// characters), takes the text up to the next "-------" as the page, and returns what
        /// follows that dash run, so repeated calls step through the markers in order. Example:
        /// "-------- page 3 -------rest" sets page to "3" and returns "rest". With no marker, page
        /// is empty and the text comes back unchanged.
        /// </summary>
        private string ReadVerbosePage(string output, out string page)
        {
            page = "";
            if (!string.IsNullOrEmpty(output))
            {
                try
                {
                    int pos = output.IndexOf("-------- page ");
                    if (pos >= 0)
                    {
                        int end = output.IndexOf("-------", pos + 14);
                        // Requires at least one character between the marker and the closing
                        // dashes.
                        if ((end > pos) && ((end - pos - 14) > 0))
                        {
                            page = output.Substring(pos + 14, end - pos - 14).Trim();
                            output = output.Substring(end + 7);
                        }
                    }
                }
                catch 
                {
                }
            }
            return output;
        }

        /// <summary>
        /// Turns Page_Count / Page_Total into a whole percentage; 3 of 8 pages gives 37 after
        /// truncation. The bar moves only when that value changes and lies within its bounds. The
        /// counts are also shown in the group box caption, and DoEvents lets the window repaint and
        /// the Stop button take clicks during long synchronous work.
        /// </summary>
        private void ShowPageCount()
        {
            int value = (int)(((double)Page_Count / (double)Page_Total) * 100);
            if ((progressBar.Value != value) && (value >= progressBar.Minimum) && (value <= progressBar.Maximum))
            {
                progressBar.Value = value;
                progressBar.Update();
            }
            progressGroupBox.Text = "Progress (" + Page_Count.ToString() + "/" + Page_Total.ToString() + ")";
            progressGroupBox.Update();

            this.Update();
            Application.DoEvents();
        }

        /// <summary>
        /// Counts every page marker in one chunk of verbose output, advancing progress once per
        /// marker until ReadVerbosePage finds no more.
        /// </summary>
        private void ReadVerbose(string output)
        {
            if (string.IsNullOrEmpty(output)) 
                return;

            while (true)
            {
                string page;
                output = ReadVerbosePage(output, out page);
                if (string.IsNullOrEmpty(page))
                    break;
                Page_Count++;
                ShowPageCount();
            }
        }

        /// <summary>
        /// Starts a tool hidden, with both output streams redirected, and returns text from its
        /// stderr. Without verbose it waits for the exit and returns all of stderr. With verbose it
        /// reads stderr line by line, passing each line to ReadVerbose, until the process exits or
        /// Stop is pressed; on Stop it kills the process, and either way it returns the last line
        /// read. Any exception is shown in a message box and gives an empty string.
        /// </summary>
        private string RunProcess(string fileName, string arguments, bool verbose = false)
        {
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(fileName, arguments);
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;

            string output = null;
            StreamReader reader = null;
            System.Diagnostics.Process p = null;

            try
            {
                p = System.Diagnostics.Process.Start(psi);
                if (!verbose)
                {
                    p.WaitForExit();
                    reader = p.StandardError;
                    output = reader.ReadToEnd();
                }
                else
                {
                    reader = p.StandardError;
                    // The loop polls Stop and pumps UI messages between lines, because it runs on
                    // the UI thread.
                    while (stopButton.Enabled)
                    {
                        // ReadLine returns null at the end of the stream, and ReadVerbose ignores
                        // null and empty text.
                        output = reader.ReadLine();
                        ReadVerbose(output);

                        if (p.HasExited)
                            break;

                        Application.DoEvents();
                    }
                    if (!stopButton.Enabled)
                        p.Kill();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                output = string.Empty;
            }
            finally
            {
                // Closes the stream and releases the Process handle; this does not end the tool
                // itself.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (p != null)
                    p.Close();
            }
            return output;
        }

        /// <summary>
        /// Resets the page options for a newly opened file and finds its page count in up to three
        /// steps. First it parses djvudump's directory line. Failing that, it asks ddjvu for page
        /// 1000000 and reads a verbose page marker. Failing that too, it takes N from a "Cannot
        /// decode page N." message and tries pages N down to 1 until one renders. If every step
        /// fails, a message is shown and the 1000-page defaults stay.
        /// </summary>
        private void OpenDJVU(string file)
        {
            if (!ReadyProcess())
                return;

            allPagesRadioButton.Checked = true;
            // Values are reset to their minimums before the maximums change, so the later
            // assignments stay within range.
            startNumericUpDown.Value = startNumericUpDown.Minimum;
            endNumericUpDown.Value = endNumericUpDown.Minimum;

            // 1000 is the cap used until a real page count is read.
            startNumericUpDown.Maximum = 1000;
            endNumericUpDown.Maximum = 1000;
            endNumericUpDown.Value = endNumericUpDown.Maximum;

            multipleTextBox.Text = "";
            allPagesRadioButton_CheckedChanged(null, null);

            Temp_IFF = System.IO.Path.GetTempFileName();
            System.IO.File.Delete(Temp_IFF);
            Temp_IFF = Temp_IFF.Replace(".tmp", ".iff");

            if (System.IO.File.Exists(Temp_IFF))
            {
                try
                {
                    System.IO.File.Delete(Temp_IFF);
                }
                catch { }
            }

            bool flag = false;
            string output;

            try
            {
                // djvudump writes its report to Temp_IFF through -o; the stderr it returns is not
                // used.
                output = RunProcess(djvudump_path, 
                    " -o \"" + Temp_IFF + "\" \"" + file + "\"");
            }
            catch
            {
            }

            if (System.IO.File.Exists(Temp_IFF))
            {
                using (StreamReader reader = System.IO.File.OpenText(Temp_IFF))
                {
                    int i = 0;
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        i++;
                        // Only the first two lines of the report are searched for the directory
                        // header.
                        if (i <= 2)
                        {
                            try
                            {
                                // Parses a header such as "Document directory (12 files 10
                                // pages)": the text from six characters past " files " up to
                                // "pages)", trimmed, is the count, here "10".
                                int pos = line.IndexOf("Document directory (");
                                if (pos > 0)
                                {
                                    pos = line.IndexOf(" files ", pos);
                                    if (pos > 0)
                                    {
                                        int end = line.IndexOf("pages)", pos);
                                        if ((end > pos) && ((end - pos - 6) > 0))
                                        {
                                            string page = line.Substring(pos + 6, end - pos - 6).Trim();
                                            int page_count = 0;
                                            if (int.TryParse(page, out page_count))
                                            {
                                                flag = true;
                                                // A count below Minimum leaves Maximum at 1000.
                                                // The end value is still moved to whatever Maximum
                                                // now is.
                                                if (page_count >= startNumericUpDown.Minimum)
                                                    startNumericUpDown.Maximum = page_count;
                                                if (page_count >= endNumericUpDown.Minimum)
                                                    endNumericUpDown.Maximum = page_count;
                                                endNumericUpDown.Value = endNumericUpDown.Maximum;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                        if (i > 2)
                            break;
                    }
                }
            }

            // The report file is removed whether or not a count was found.
            if (System.IO.File.Exists(Temp_IFF))
            {
                try
                {
                    System.IO.File.Delete(Temp_IFF);
                }
                catch { }
            }

            // Fallback for when djvudump gave no usable count.
            if (!flag)
            {
                Temp_TIFF = System.IO.Path.GetTempFileName();
                System.IO.File.Delete(Temp_TIFF);
                Temp_TIFF = Temp_TIFF.Replace(".tmp", ".tiff");
                if (System.IO.File.Exists(Temp_TIFF))
                {
                    try
                    {
                        System.IO.File.Delete(Temp_TIFF);
                    }
                    catch { }
                }

                try
                {
                    // The output is searched first for a verbose page marker and then for a
                    // "Cannot decode page " message; the TIFF is deleted because only the text
                    // matters here.
                    output = RunProcess(ddjvu_path,
                        " -verbose -skip -quality=25 -format=tiff -page=1000000 \"" + file + "\" \"" + Temp_TIFF + "\"");

                    if (System.IO.File.Exists(Temp_TIFF))
                    {
                        try
                        {
                            System.IO.File.Delete(Temp_TIFF);
                        }
                        catch { }
                    }

                    if (!string.IsNullOrEmpty(output))
                    {
                        string page;
                        output = ReadVerbosePage(output, out page);

                        int page_count = 0;
                        if (int.TryParse(page, out page_count))
                        {
                            flag = true;
                            if (page_count >= startNumericUpDown.Minimum)
                                startNumericUpDown.Maximum = page_count;
                            if (page_count >= endNumericUpDown.Minimum)
                                endNumericUpDown.Maximum = page_count;
                            endNumericUpDown.Value = endNumericUpDown.Maximum;
                        }
                        else
                        {
                            // Example: "Cannot decode page 57." gives 57, since the prefix is 19
                            // characters long and the number runs up to the period. Pages 57, 56
                            // and so on are then tried.
                            int pos = output.IndexOf("Cannot decode page ");
                            if (pos >= 0)
                            {
                                int end = output.IndexOf(".", pos + 19);
                                if ((end > pos) && ((end - pos - 19) > 0))
                                {
                                    page = output.Substring(pos + 19, end - pos - 19).Trim();
                                    page_count = 0;
                                    if (int.TryParse(page, out page_count))
                                    {
                                        // Each attempt renders one page; the first page that
                                        // produces a file becomes the page count, and the loop
                                        // stops.
                                        for (int i = page_count; i > 0; i--)
                                        {
                                            try
                                            {
                                                output = RunProcess(ddjvu_path,
                                                    " -verbose -skip -quality=25 -format=tiff -page=" + i.ToString() + " \"" + file + "\" \"" + Temp_TIFF + "\"");
                                            }
                                            catch
                                            {
                                            }

                                            if (System.IO.File.Exists(Temp_TIFF))
                                            {
                                                try
                                                {
                                                    System.IO.File.Delete(Temp_TIFF);
                                                }
                                                catch { }

                                                flag = true;
                                                page_count = i;
                                                if (page_count >= startNumericUpDown.Minimum)
                                                    startNumericUpDown.Maximum = page_count;
                                                if (page_count >= endNumericUpDown.Minimum)
                                                    endNumericUpDown.Maximum = page_count;
                                                endNumericUpDown.Value = endNumericUpDown.Maximum;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }


            if (!flag)
            {
                MessageBox.Show("The page count information is invalid.", 
                    "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Clearing stopButton.Enabled is the whole cancel mechanism: the page loop and RunProcess
        /// poll it, and the finally block in convertButton_Click turns it off again.
        /// </summary>
        private void stopButton_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Do you want to stop?", 
                "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            stopButton.Enabled = false;
        }

        /// <summary>
        /// Disposes the component container, when one exists, before the base form's cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, lays them out and wires the event handlers. All five format buttons
        /// share pdfRadioButton_CheckedChanged, and all three page-mode buttons share
        /// allPagesRadioButton_CheckedChanged. Defaults are PDF output, All pages, page spinners
        /// from 1 to 1000, and quality from 25 to 150 starting at 65.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConvertForm));
            this.djvuGroupBox = new GroupBox();
            this.djvuButton = new Button();
            this.djvuTextBox = new TextBox();
            this.formatGroupBox = new GroupBox();
            this.tiffRadioButton = new RadioButton();
            this.epubRadioButton = new RadioButton();
            this.pdfRadioButton = new RadioButton();
            this.pngRadioButton = new RadioButton();
            this.jpgRadioButton = new RadioButton();
            this.outputGroupBox = new GroupBox();
            this.outputButton = new Button();
            this.outputTextBox = new TextBox();
            this.convertButton = new Button();
            this.closeButton = new Button();
            this.linkLabel = new LinkLabel();
            this.openFileDialog = new OpenFileDialog();
            this.saveFileDialog = new SaveFileDialog();
            this.folderBrowserDialog = new FolderBrowserDialog();
            this.progressGroupBox = new GroupBox();
            this.progressBar = new ProgressBar();
            this.pageGroupBox = new GroupBox();
            this.multipleLabel = new Label();
            this.multipleTextBox = new TextBox();
            this.startLabel = new Label();
            this.multipleRadioButton = new RadioButton();
            this.endNumericUpDown = new NumericUpDown();
            this.endLabel = new Label();
            this.startNumericUpDown = new NumericUpDown();
            this.rangeRadioButton = new RadioButton();
            this.allPagesRadioButton = new RadioButton();
            this.stopButton = new Button();
            this.imageGroupBox = new GroupBox();
            this.qualityRangeLabel = new Label();
            this.qualityLabel = new Label();
            this.qualityNumericUpDown = new NumericUpDown();
            this.djvuGroupBox.SuspendLayout();
            this.formatGroupBox.SuspendLayout();
            this.outputGroupBox.SuspendLayout();
            this.progressGroupBox.SuspendLayout();
            this.pageGroupBox.SuspendLayout();
            this.endNumericUpDown.BeginInit();
            this.startNumericUpDown.BeginInit();
            this.imageGroupBox.SuspendLayout();
            this.qualityNumericUpDown.BeginInit();
            base.SuspendLayout();
            this.djvuGroupBox.Controls.Add(this.djvuButton);
            this.djvuGroupBox.Controls.Add(this.djvuTextBox);
            this.djvuGroupBox.Location = new System.Drawing.Point(12, 10);
            this.djvuGroupBox.Name = "djvuGroupBox";
            this.djvuGroupBox.Size = new System.Drawing.Size(380, 52);
            this.djvuGroupBox.TabIndex = 0;
            this.djvuGroupBox.TabStop = false;
            this.djvuGroupBox.Text = "DjVu File";
            this.djvuButton.Location = new System.Drawing.Point(292, 17);
            this.djvuButton.Name = "djvuButton";
            this.djvuButton.Size = new System.Drawing.Size(75, 23);
            this.djvuButton.TabIndex = 0;
            this.djvuButton.Text = "Open";
            this.djvuButton.UseVisualStyleBackColor = true;
            this.djvuButton.Click += new EventHandler(this.djvuButton_Click);
            this.djvuTextBox.Location = new System.Drawing.Point(12, 18);
            this.djvuTextBox.Name = "djvuTextBox";
            this.djvuTextBox.ReadOnly = true;
            this.djvuTextBox.Size = new System.Drawing.Size(270, 21);
            this.djvuTextBox.TabIndex = 1;
            this.formatGroupBox.Controls.Add(this.tiffRadioButton);
            this.formatGroupBox.Controls.Add(this.epubRadioButton);
            this.formatGroupBox.Controls.Add(this.pdfRadioButton);
            this.formatGroupBox.Controls.Add(this.pngRadioButton);
            this.formatGroupBox.Controls.Add(this.jpgRadioButton);
            this.formatGroupBox.Location = new System.Drawing.Point(12, 282);
            this.formatGroupBox.Name = "formatGroupBox";
            this.formatGroupBox.Size = new System.Drawing.Size(380, 52);
            this.formatGroupBox.TabIndex = 3;
            this.formatGroupBox.TabStop = false;
            this.formatGroupBox.Text = "Output Format";
            this.tiffRadioButton.AutoSize = true;
            this.tiffRadioButton.Location = new System.Drawing.Point(152, 24);
            this.tiffRadioButton.Name = "tiffRadioButton";
            this.tiffRadioButton.Size = new System.Drawing.Size(47, 16);
            this.tiffRadioButton.TabIndex = 4;
            this.tiffRadioButton.Text = "TIFF";
            this.tiffRadioButton.UseVisualStyleBackColor = true;
            this.tiffRadioButton.CheckedChanged += new EventHandler(this.pdfRadioButton_CheckedChanged);
            this.epubRadioButton.AutoSize = true;
            this.epubRadioButton.Location = new System.Drawing.Point(79, 24);
            this.epubRadioButton.Name = "epubRadioButton";
            this.epubRadioButton.Size = new System.Drawing.Size(47, 16);
            this.epubRadioButton.TabIndex = 1;
            this.epubRadioButton.Text = "EPUB";
            this.epubRadioButton.UseVisualStyleBackColor = true;
            this.epubRadioButton.CheckedChanged += new EventHandler(this.pdfRadioButton_CheckedChanged);
            this.pdfRadioButton.AutoSize = true;
            this.pdfRadioButton.Checked = true;
            this.pdfRadioButton.Location = new System.Drawing.Point(12, 24);
            this.pdfRadioButton.Name = "pdfRadioButton";
            this.pdfRadioButton.Size = new System.Drawing.Size(41, 16);
            this.pdfRadioButton.TabIndex = 0;
            this.pdfRadioButton.TabStop = true;
            this.pdfRadioButton.Text = "PDF";
            this.pdfRadioButton.UseVisualStyleBackColor = true;
            this.pdfRadioButton.CheckedChanged += new EventHandler(this.pdfRadioButton_CheckedChanged);
            this.pngRadioButton.AutoSize = true;
            this.pngRadioButton.Location = new System.Drawing.Point(320, 24);
            this.pngRadioButton.Name = "pngRadioButton";
            this.pngRadioButton.Size = new System.Drawing.Size(41, 16);
            this.pngRadioButton.TabIndex = 3;
            this.pngRadioButton.Text = "PNG";
            this.pngRadioButton.UseVisualStyleBackColor = true;
            this.pngRadioButton.CheckedChanged += new EventHandler(this.pdfRadioButton_CheckedChanged);
            this.jpgRadioButton.AutoSize = true;
            this.jpgRadioButton.Location = new System.Drawing.Point(227, 24);
            this.jpgRadioButton.Name = "jpgRadioButton";
            this.jpgRadioButton.Size = new System.Drawing.Size(71, 16);
            this.jpgRadioButton.TabIndex = 2;
            this.jpgRadioButton.Text = "JPG/JPEG";
            this.jpgRadioButton.UseVisualStyleBackColor = true;
            this.jpgRadioButton.CheckedChanged += new EventHandler(this.pdfRadioButton_CheckedChanged);
            this.outputGroupBox.Controls.Add(this.outputButton);
            this.outputGroupBox.Controls.Add(this.outputTextBox);
            this.outputGroupBox.Location = new System.Drawing.Point(12, 340);
            this.outputGroupBox.Name = "outputGroupBox";
            this.outputGroupBox.Size = new System.Drawing.Size(380, 52);
            this.outputGroupBox.TabIndex = 4;
            this.outputGroupBox.TabStop = false;
            this.outputGroupBox.Text = "Output File";
            this.outputButton.Location = new System.Drawing.Point(292, 17);
            this.outputButton.Name = "outputButton";
            this.outputButton.Size = new System.Drawing.Size(75, 23);
            this.outputButton.TabIndex = 1;
            this.outputButton.Text = "Save As";
            this.outputButton.UseVisualStyleBackColor = true;
            this.outputButton.Click += new EventHandler(this.outputButton_Click);
            this.outputTextBox.Location = new System.Drawing.Point(12, 18);
            this.outputTextBox.Name = "outputTextBox";
            this.outputTextBox.Size = new System.Drawing.Size(270, 21);
            this.outputTextBox.TabIndex = 0;
            this.convertButton.Location = new System.Drawing.Point(158, 460);
            this.convertButton.Name = "convertButton";
            this.convertButton.Size = new System.Drawing.Size(75, 23);
            this.convertButton.TabIndex = 6;
            this.convertButton.Text = "Convert";
            this.convertButton.UseVisualStyleBackColor = true;
            this.convertButton.Click += new EventHandler(this.convertButton_Click);
            this.closeButton.Location = new System.Drawing.Point(320, 460);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 8;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new EventHandler(this.closeButton_Click);
            this.linkLabel.AutoSize = true;
            this.linkLabel.Location = new System.Drawing.Point(15, 465);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(131, 12);
            this.linkLabel.TabIndex = 9;
            this.linkLabel.TabStop = true;
            this.linkLabel.Text = "www.bravonex.com";
            this.linkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            this.openFileDialog.DefaultExt = "djvu";
            this.openFileDialog.Filter = "DjVu Files (*.djvu)|*.djvu";
            this.saveFileDialog.DefaultExt = "pdf";
            this.saveFileDialog.Filter = "PDF Files (*.pdf)|*.pdf";
            this.progressGroupBox.Controls.Add(this.progressBar);
            this.progressGroupBox.Location = new System.Drawing.Point(12, 390);
            this.progressGroupBox.Name = "progressGroupBox";
            this.progressGroupBox.Size = new System.Drawing.Size(380, 52);
            this.progressGroupBox.TabIndex = 5;
            this.progressGroupBox.TabStop = false;
            this.progressGroupBox.Text = "Progress";
            this.progressBar.Location = new System.Drawing.Point(12, 20);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(355, 21);
            this.progressBar.TabIndex = 0;
            this.pageGroupBox.Controls.Add(this.multipleLabel);
            this.pageGroupBox.Controls.Add(this.multipleTextBox);
            this.pageGroupBox.Controls.Add(this.startLabel);
            this.pageGroupBox.Controls.Add(this.multipleRadioButton);
            this.pageGroupBox.Controls.Add(this.endNumericUpDown);
            this.pageGroupBox.Controls.Add(this.endLabel);
            this.pageGroupBox.Controls.Add(this.startNumericUpDown);
            this.pageGroupBox.Controls.Add(this.rangeRadioButton);
            this.pageGroupBox.Controls.Add(this.allPagesRadioButton);
            this.pageGroupBox.Location = new System.Drawing.Point(12, 68);
            this.pageGroupBox.Name = "pageGroupBox";
            this.pageGroupBox.Size = new System.Drawing.Size(380, 150);
            this.pageGroupBox.TabIndex = 1;
            this.pageGroupBox.TabStop = false;
            this.pageGroupBox.Text = "Page Options";
            this.multipleLabel.AutoSize = true;
            this.multipleLabel.Location = new System.Drawing.Point(196, 124);
            this.multipleLabel.Name = "multipleLabel";
            this.multipleLabel.Size = new System.Drawing.Size(131, 12);
            this.multipleLabel.TabIndex = 18;
            this.multipleLabel.Text = "(for example 12,2,36)";
            this.multipleTextBox.Location = new System.Drawing.Point(30, 121);
            this.multipleTextBox.Name = "multipleTextBox";
            this.multipleTextBox.Size = new System.Drawing.Size(160, 21);
            this.multipleTextBox.TabIndex = 16;
            this.startLabel.AutoSize = true;
            this.startLabel.Location = new System.Drawing.Point(28, 72);
            this.startLabel.Name = "startLabel";
            this.startLabel.Size = new System.Drawing.Size(65, 12);
            this.startLabel.TabIndex = 17;
            this.startLabel.Text = "Start page";
            this.multipleRadioButton.AutoSize = true;
            this.multipleRadioButton.Location = new System.Drawing.Point(12, 99);
            this.multipleRadioButton.Name = "multipleRadioButton";
            this.multipleRadioButton.Size = new System.Drawing.Size(239, 16);
            this.multipleRadioButton.TabIndex = 15;
            this.multipleRadioButton.Text = "Select multiple non-contiguous pages";
            this.multipleRadioButton.UseVisualStyleBackColor = true;
            this.multipleRadioButton.CheckedChanged += new EventHandler(this.allPagesRadioButton_CheckedChanged);
            this.endNumericUpDown.Location = new System.Drawing.Point(213, 68);
            this.endNumericUpDown.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.endNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.endNumericUpDown.Name = "endNumericUpDown";
            this.endNumericUpDown.Size = new System.Drawing.Size(50, 21);
            this.endNumericUpDown.TabIndex = 13;
            this.endNumericUpDown.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            this.endLabel.AutoSize = true;
            this.endLabel.Location = new System.Drawing.Point(154, 72);
            this.endLabel.Name = "endLabel";
            this.endLabel.Size = new System.Drawing.Size(53, 12);
            this.endLabel.TabIndex = 14;
            this.endLabel.Text = "End page";
            this.startNumericUpDown.Location = new System.Drawing.Point(96, 68);
            this.startNumericUpDown.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.startNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.startNumericUpDown.Name = "startNumericUpDown";
            this.startNumericUpDown.Size = new System.Drawing.Size(50, 21);
            this.startNumericUpDown.TabIndex = 12;
            this.startNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.rangeRadioButton.AutoSize = true;
            this.rangeRadioButton.Location = new System.Drawing.Point(12, 46);
            this.rangeRadioButton.Name = "rangeRadioButton";
            this.rangeRadioButton.Size = new System.Drawing.Size(161, 16);
            this.rangeRadioButton.TabIndex = 11;
            this.rangeRadioButton.Text = "Select a range of pages";
            this.rangeRadioButton.UseVisualStyleBackColor = true;
            this.rangeRadioButton.CheckedChanged += new EventHandler(this.allPagesRadioButton_CheckedChanged);
            this.allPagesRadioButton.AutoSize = true;
            this.allPagesRadioButton.Checked = true;
            this.allPagesRadioButton.Location = new System.Drawing.Point(12, 20);
            this.allPagesRadioButton.Name = "allPagesRadioButton";
            this.allPagesRadioButton.Size = new System.Drawing.Size(77, 16);
            this.allPagesRadioButton.TabIndex = 0;
            this.allPagesRadioButton.TabStop = true;
            this.allPagesRadioButton.Text = "All pages";
            this.allPagesRadioButton.UseVisualStyleBackColor = true;
            this.allPagesRadioButton.CheckedChanged += new EventHandler(this.allPagesRadioButton_CheckedChanged);
            this.stopButton.Enabled = false;
            this.stopButton.Location = new System.Drawing.Point(239, 460);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(75, 23);
            this.stopButton.TabIndex = 7;
            this.stopButton.Text = "Stop";
            this.stopButton.UseVisualStyleBackColor = true;
            this.stopButton.Click += new EventHandler(this.stopButton_Click);
            this.imageGroupBox.Controls.Add(this.qualityRangeLabel);
            this.imageGroupBox.Controls.Add(this.qualityLabel);
            this.imageGroupBox.Controls.Add(this.qualityNumericUpDown);
            this.imageGroupBox.Location = new System.Drawing.Point(12, 224);
            this.imageGroupBox.Name = "imageGroupBox";
            this.imageGroupBox.Size = new System.Drawing.Size(380, 52);
            this.imageGroupBox.TabIndex = 2;
            this.imageGroupBox.TabStop = false;
            this.imageGroupBox.Text = "Image Options";
            this.qualityRangeLabel.AutoSize = true;
            this.qualityRangeLabel.Location = new System.Drawing.Point(154, 26);
            this.qualityRangeLabel.Name = "qualityRangeLabel";
            this.qualityRangeLabel.Size = new System.Drawing.Size(125, 12);
            this.qualityRangeLabel.TabIndex = 20;
            this.qualityRangeLabel.Text = "(between 25 and 150)";
            this.qualityLabel.AutoSize = true;
            this.qualityLabel.Location = new System.Drawing.Point(10, 26);
            this.qualityLabel.Name = "qualityLabel";
            this.qualityLabel.Size = new System.Drawing.Size(83, 12);
            this.qualityLabel.TabIndex = 19;
            this.qualityLabel.Text = "Image Quality";
            this.qualityNumericUpDown.Location = new System.Drawing.Point(99, 22);
            this.qualityNumericUpDown.Maximum = new decimal(new int[] { 150, 0, 0, 0 });
            this.qualityNumericUpDown.Minimum = new decimal(new int[] { 25, 0, 0, 0 });
            this.qualityNumericUpDown.Name = "qualityNumericUpDown";
            this.qualityNumericUpDown.Size = new System.Drawing.Size(50, 21);
            this.qualityNumericUpDown.TabIndex = 18;
            this.qualityNumericUpDown.Value = new decimal(new int[] { 65, 0, 0, 0 });
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(404, 491);
            base.Controls.Add(this.imageGroupBox);
            base.Controls.Add(this.stopButton);
            base.Controls.Add(this.pageGroupBox);
            base.Controls.Add(this.progressGroupBox);
            base.Controls.Add(this.linkLabel);
            base.Controls.Add(this.closeButton);
            base.Controls.Add(this.convertButton);
            base.Controls.Add(this.outputGroupBox);
            base.Controls.Add(this.formatGroupBox);
            base.Controls.Add(this.djvuGroupBox);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ConvertForm";
            this.Text = "DjVu Converter";
            this.djvuGroupBox.ResumeLayout(false);
            this.djvuGroupBox.PerformLayout();
            this.formatGroupBox.ResumeLayout(false);
            this.formatGroupBox.PerformLayout();
            this.outputGroupBox.ResumeLayout(false);
            this.outputGroupBox.PerformLayout();
            this.progressGroupBox.ResumeLayout(false);
            this.pageGroupBox.ResumeLayout(false);
            this.pageGroupBox.PerformLayout();
            this.endNumericUpDown.EndInit();
            this.startNumericUpDown.EndInit();
            this.imageGroupBox.ResumeLayout(false);
            this.imageGroupBox.PerformLayout();
            this.qualityNumericUpDown.EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        
        }

        /// <summary>
        /// Disposed by Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private GroupBox djvuGroupBox;
        private Button djvuButton;
        private TextBox djvuTextBox;
        private GroupBox formatGroupBox;
        private RadioButton jpgRadioButton;
        private RadioButton pdfRadioButton;
        private RadioButton pngRadioButton;
        private RadioButton epubRadioButton;
        private RadioButton tiffRadioButton;
        private GroupBox outputGroupBox;
        private Button outputButton;
        private TextBox outputTextBox;
        private Button convertButton;
        private Button closeButton;
        private LinkLabel linkLabel;
        private OpenFileDialog openFileDialog;
        private SaveFileDialog saveFileDialog;
        private FolderBrowserDialog folderBrowserDialog;
        private GroupBox progressGroupBox;
        private ProgressBar progressBar;
        private GroupBox pageGroupBox;
        private RadioButton allPagesRadioButton;
        /// <summary>
        /// Besides acting as a button, its Enabled flag marks a run in progress and carries the
        /// cancel request across the form.
        /// </summary>
        private Button stopButton;
        private Label multipleLabel;
        private TextBox multipleTextBox;
        private Label startLabel;
        private RadioButton multipleRadioButton;
        /// <summary>
        /// After OpenDJVU its Maximum holds the document's page count, which bounds the all-pages
        /// span and the accepted page-list numbers.
        /// </summary>
        private NumericUpDown endNumericUpDown;
        private Label endLabel;
        private NumericUpDown startNumericUpDown;
        private RadioButton rangeRadioButton;
        private GroupBox imageGroupBox;
        private Label qualityLabel;
        private NumericUpDown qualityNumericUpDown;
        private Label qualityRangeLabel;
    }
}
