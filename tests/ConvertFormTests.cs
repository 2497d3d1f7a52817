/*
 * Drives ConvertForm end to end. A static initializer renders a three-page DjVu book once with
 * external tools. Each test then gets its own temporary folder and a shown form, and a 20 ms
 * WinForms timer answers windows: message boxes get `reply`, and file dialogs get the `choose`
 * callback. Tests reach private controls by reflection through Get, Set and Click. They judge each
 * output by its pages' sizes: PDF MediaBox widths, image dimensions, TIFF frames and the EPUB zip
 * layout. Each message box is kept in `boxes` so that assertions compare its exact caption and
 * wording.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace bravonex.Tests
{
    // Drives the real ConvertForm as a user would: its private controls are reached by reflection,
    // and a timer answers every message box and dialog that a job opens.
    public class ConvertFormTests : IDisposable
    {
        // Each page of the test book has a size of its own, so every output shows which pages it holds.
        static readonly Size[] PageSizes = { new Size(100, 60), new Size(120, 70), new Size(140, 80) };
        /// <summary>
        /// Each is the matching PageSizes width times 0.72, for example 120 × 0.72 = 86.4, written
        /// as the PDF prints it with four decimals.
        /// </summary>
        static readonly string[] PdfWidths = { "72.0000", "86.4000", "100.8000" };
        /// <summary>
        /// Static initializers run in text order, so PageSizes must stay above this line because
        /// MakeBooks reads it. The book is built once per process and shared by every test.
        /// </summary>
        static readonly string Data = MakeBooks();
        static string Book => Path.Combine(Data, "book.djvu");
        // Starts the runtime's timer thread while the tests run: xunit's runner first asks for a
        // timer as the run ends, and Mono 6.8 aborts the process if that thread is still starting
        // when Main returns.
        static readonly bool TimerStarted = System.Threading.Tasks.Task.Delay(1).Wait(1000);

        /// <summary>
        /// xunit makes a new instance for each test, so every test writes into a fresh folder,
        /// which Dispose deletes with all its contents.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "djvu-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Tests clear this before the click they check, so that messages from Open or an earlier
        /// job are not counted.
        /// </summary>
        readonly List<string> boxes = new List<string>();
        readonly ConvertForm form = new ConvertForm();
        /// <summary>
        /// Tick only fires while a message loop runs, as the modal loop of a message box or dialog
        /// does. Every answer therefore happens inside the click that opened the window.
        /// </summary>
        readonly Timer timer = new Timer { Interval = 20 };
        /// <summary>
        /// Yes lets overwrite and stop questions go ahead. A test sets No to see a refusal leave
        /// the file alone.
        /// </summary>
        DialogResult reply = DialogResult.Yes;
        /// <summary>
        /// Set by Choose or by a test before any click that opens a dialog, since Answer calls it
        /// without a null check.
        /// </summary>
        Action<Form> choose;
        /// <summary>
        /// Counts ticks across all dialog windows and resets after each answer. 50 ticks of 20 ms
        /// give the one-second wait.
        /// </summary>
        int dialogTicks;
        /// <summary>
        /// Runs after every pass of Answer, so a test can act while a job or a second window is
        /// running.
        /// </summary>
        Action onTick = () => { };

        public ConvertFormTests()
        {
            Directory.CreateDirectory(dir);
            timer.Tick += Answer;
            timer.Start();
            // Showing the form creates its controls and puts it in Application.OpenForms, which
            // the started-window test searches.
            form.Show();
        }

        public void Dispose()
        {
            // The timer is disposed first so that no tick reaches a form that is being disposed.
            timer.Dispose();
            form.Dispose();
            Directory.Delete(dir, true);
        }

        // One PPM of random colours a page, made into DjVu by DjVuLibre's c44 and bundled by djvm.
        static string MakeBooks()
        {
            // The folder has a fixed name and is not deleted, so each run overwrites the same
            // files.
            string data = Path.Combine(Path.GetTempPath(), "djvu-tests-data");
            Directory.CreateDirectory(data);
            // A fixed seed gives the same pixels on every run.
            Random random = new Random(1);
            string pages = "";
            for (int i = 1; i <= PageSizes.Length; i++)
            {
                Size size = PageSizes[i - 1];
                // Three bytes per pixel for binary RGB: page 1 takes 100 × 60 × 3 = 18000 bytes
                // after its header.
                byte[] pixels = new byte[size.Width * size.Height * 3];
                random.NextBytes(pixels);
                string ppm = Path.Combine(data, "p" + i + ".ppm");
                File.WriteAllBytes(ppm, Encoding.ASCII.GetBytes("P6\n" + size.Width + " " + size.Height + "\n255\n").Concat(pixels).ToArray());
                Run("c44", ppm + " " + Path.ChangeExtension(ppm, ".djvu"));
                pages += " " + Path.ChangeExtension(ppm, ".djvu");
            }
            // djvm -c bundles the single-page files in the order given, so book.djvu holds pages
            // 1, 2, 3. p1.djvu stays behind as a one-page file of its own.
            Run("djvm", "-c " + Path.Combine(data, "book.djvu") + pages);
            return data;
        }

        static void Run(string tool, string arguments)
        {
            // Waits for the tool to finish, but the exit code is not checked. A failed tool only
            // shows up later as a missing or unreadable file.
            using (Process process = Process.Start(new ProcessStartInfo(tool, arguments) { UseShellExecute = false }))
                process.WaitForExit();
        }

        // Answers every window but the converter, and notes each message box as "caption: text".
        void Answer(object sender, EventArgs e)
        {
            // Takes a copy because answering a window closes it, which changes OpenForms during
            // the loop.
            foreach (Form box in new ArrayList(Application.OpenForms))
            {
                if (box is ConvertForm)
                    continue;
                // Null unless the window's own type declares a private field of this name, which
                // is how message boxes are told apart from dialogs.
                object text = Field<object>(box, box.GetType(), "msgbox_text");
                // The DialogResult check records each box once, even if another tick arrives
                // before the box has closed.
                if (text != null && box.DialogResult == DialogResult.None)
                {
                    boxes.Add(box.Text + ": " + text);
                    // Setting DialogResult on a modal form closes it and returns that value to the
                    // code that showed it.
                    box.DialogResult = reply;
                }
                // Mono's file dialog can deadlock when it closes while it still reads its folder,
                // so a dialog is answered after a second, as a user would.
                else if (text == null && ++dialogTicks >= 50)
                {
                    dialogTicks = 0;
                    choose(box);
                }
            }
            // Runs on every tick, with or without open windows, so a hook also sees the main form
            // between dialogs.
            onTick();
        }

        /// <summary>
        /// If the field is missing, `?.` gives null instead of throwing. This only works for
        /// reference types of T.
        /// </summary>
        static T Field<T>(object target, Type type, string name) =>
            (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(target);

        /// <summary>
        /// Looks the field up on ConvertForm itself, so it works for any instance, including the
        /// one Main starts.
        /// </summary>
        static T Get<T>(Form target, string name) => Field<T>(target, typeof(ConvertForm), name);

        T Get<T>(string name) => Get<T>(form, name);

        void Click(string button) => Get<Button>(button).PerformClick();

        void Set(string control, string text) => Get<Control>(control).Text = text;

        // Types the file's name into the file dialog and presses its Open or Save button. The dialog
        // starts in the file's folder, since Mono's refuses any name while the last folder it
        // remembers is gone.
        void Choose(string dialog, string file)
        {
            FileDialog fileDialog = Get<FileDialog>(dialog);
            fileDialog.InitialDirectory = Path.GetDirectoryName(file);
            choose = window =>
            {
                Field<Control>(fileDialog, typeof(FileDialog), "fileNameComboBox").Text = file;
                // BeginInvoke posts the click, so Open or Save runs from the dialog's own message
                // loop after this tick returns.
                window.BeginInvoke(new Action(Field<Button>(fileDialog, typeof(FileDialog), "openSaveButton").PerformClick));
            };
        }

        void Open(string file)
        {
            Choose("openFileDialog", file);
            // The djvuButton handler shows openFileDialog, which Answer fills in about a second
            // later.
            Click("djvuButton");
        }

        void Convert(string format, string output)
        {
            // The format is chosen before the output is set, because choosing a format rewrites
            // the output box, as EachFormatSuggestsItsOutput shows.
            Get<RadioButton>(format + "RadioButton").Checked = true;
            Set("outputTextBox", output);
            boxes.Clear();
            Click("convertButton");
        }

        /// <summary>
        /// Latin-1 maps each byte to one character, so binary streams in the PDF cannot break the
        /// decoding. The regex takes the width from each "/MediaBox [0.0000 0.0000 86.4000
        /// 50.4000]", here "86.4000", in file order.
        /// </summary>
        static string[] PdfPageWidths(string pdf) =>
            Regex.Matches(File.ReadAllText(pdf, Encoding.GetEncoding(28591)), @"/MediaBox \[0\.0000 0\.0000 ([\d.]+) ")
                .Cast<Match>().Select(match => match.Groups[1].Value).ToArray();

        static void AssertImage(Stream stream, ImageFormat format, int page)
        {
            // page is 1-based: page 2 must be 120 × 70.
            using (Bitmap image = new Bitmap(stream))
            {
                Assert.Equal(format, image.RawFormat);
                Assert.Equal(PageSizes[page - 1], image.Size);
            }
        }

        // The folder holds exactly these pages, each an image of its page's size.
        static void AssertPages(string folder, ImageFormat format, string extension, params int[] pages)
        {
            // Both name lists are sorted before comparing, so any extra or missing file fails,
            // whatever order the folder lists them in.
            Assert.Equal(pages.Select(page => "page - " + page + extension).OrderBy(name => name),
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name));
            foreach (int page in pages)
                using (Stream stream = File.OpenRead(Path.Combine(folder, "page - " + page + extension)))
                    AssertImage(stream, format, page);
        }

        [Fact]
        public void TheProgramStartsTheWindowAndCloseEndsIt()
        {
            string state = null;
            // The fixture timer keeps ticking inside the second message loop. It takes one
            // snapshot of the new window's state, then clicks Close, which ends Application.Run so
            // that Invoke returns.
            onTick = () =>
            {
                ConvertForm started = Application.OpenForms.OfType<ConvertForm>().FirstOrDefault(open => open != form);
                if (state != null || started == null || !started.Visible)
                    return;
                state = string.Join(",", started.Text, started.Icon != null, Get<RadioButton>(started, "allPagesRadioButton").Checked,
                    Get<RadioButton>(started, "pdfRadioButton").Checked, Get<NumericUpDown>(started, "startNumericUpDown").Enabled,
                    Get<TextBox>(started, "multipleTextBox").Enabled, Get<Button>(started, "stopButton").Enabled, Get<Button>(started, "outputButton").Text);
                Get<Button>(started, "closeButton").PerformClick();
            };
            // Invoking the entry point runs Main, which starts a second ConvertForm next to the
            // fixture's own one.
            typeof(ConvertForm).Assembly.EntryPoint.Invoke(null, null);
            // In order: the title, an icon is set, All pages and PDF are selected by default, the
            // start, list and stop controls are disabled, and the output button reads Save As.
            Assert.Equal("DjVu Converter,True,True,True,False,False,False,Save As", state);
        }

        [Fact]
        public void OpenShowsThePathAndReadsThePageCount()
        {
            Open(Book);
            Assert.Equal(Book, Get<TextBox>("djvuTextBox").Text);
            // The page count read from the book sets both the end page's limit and its value.
            Assert.Equal(3, Get<NumericUpDown>("endNumericUpDown").Maximum);
            Assert.Equal(3, Get<NumericUpDown>("endNumericUpDown").Value);
            // Opening a file suggests a PDF of the same name beside it, since PDF is the default
            // format.
            Assert.Equal(Path.ChangeExtension(Book, "pdf"), Get<TextBox>("outputTextBox").Text);
            Assert.Empty(boxes);
        }

        [Fact]
        public void OpenFallsBackToDdjvuWithoutADocumentDirectoryAndRefusesAFileWithNoPages()
        {
            // A page file made by c44 alone is not bundled by djvm, yet it still opens with no
            // message and one page.
            Open(Path.Combine(Data, "p1.djvu"));
            Assert.Empty(boxes);
            Assert.Equal(1, Get<NumericUpDown>("endNumericUpDown").Maximum);
            string notDjVu = Path.Combine(dir, "notes.djvu");
            File.WriteAllText(notDjVu, "not a DjVu file");
            Open(notDjVu);
            // A text file renamed .djvu yields this message and nothing more.
            Assert.Equal(new[] { "Information: The page count information is invalid." }, boxes);
        }

        [Fact]
        public void EachFormatSuggestsItsOutput()
        {
            Open(Book);
            string stem = Path.Combine(Data, "book");
            // Folder formats suggest a folder named after the book, written with backslashes, and
            // their button becomes Browse. File formats swap the extension and show Save As.
            foreach (var (format, output, button) in new[] {
                ("epub", stem + ".epub", "Save As"), ("tiff", stem + ".tiff", "Save As"), ("jpg", Data + "\\book\\", "Browse"),
                ("png", Data + "\\book\\", "Browse"), ("pdf", stem + ".pdf", "Save As") })
            {
                Get<RadioButton>(format + "RadioButton").Checked = true;
                Assert.Equal(output, Get<TextBox>("outputTextBox").Text);
                Assert.Equal(button, Get<Button>("outputButton").Text);
            }
        }

        [Fact]
        public void SaveAsAndBrowsePutTheChosenOutputInTheBox()
        {
            Open(Book);
            string pdf = Path.Combine(dir, "chosen.pdf");
            Choose("saveFileDialog", pdf);
            Click("outputButton");
            Assert.Equal(pdf, Get<TextBox>("outputTextBox").Text);
            Get<RadioButton>("jpgRadioButton").Checked = true;
            // The folder browser is answered by setting its path and closing it with OK, not
            // through a file name box.
            choose = window =>
            {
                Get<FolderBrowserDialog>("folderBrowserDialog").SelectedPath = dir;
                window.DialogResult = DialogResult.OK;
            };
            Click("outputButton");
            Assert.Equal(dir, Get<TextBox>("outputTextBox").Text);
        }

        [Fact]
        public void ConvertToPdfWritesAllPagesARangeOrTheCleanedList()
        {
            Open(Book);
            string pdf = Path.Combine(dir, "book.pdf");
            Convert("pdf", pdf);
            // The first run writes a new file, so the success message is the only box.
            Assert.Equal(new[] { "Information: Output file has be successfully created." }, boxes);
            Assert.Equal(PdfWidths, PdfPageWidths(pdf));

            Get<RadioButton>("rangeRadioButton").Checked = true;
            Get<NumericUpDown>("startNumericUpDown").Value = 2;
            Convert("pdf", pdf);
            // The file from the first run now exists, so the question comes first. `reply` is Yes,
            // so the file is overwritten with pages 2 and 3.
            Assert.Equal("Question: The output file \"" + pdf + "\" already exists, do you want to overwrite it?", boxes[0]);
            Assert.Equal(new[] { PdfWidths[1], PdfWidths[2] }, PdfPageWidths(pdf));

            Get<RadioButton>("multipleRadioButton").Checked = true;
            // The list has a space, an empty entry and a repeated page. It is cleaned to "3,1",
            // keeping the first order, and the PDF pages follow that order.
            Set("multipleTextBox", "3, 1,,3");
            Convert("pdf", pdf);
            Assert.Equal("3,1", Get<TextBox>("multipleTextBox").Text);
            Assert.Equal(new[] { PdfWidths[2], PdfWidths[0] }, PdfPageWidths(pdf));
        }

        [Fact]
        public void ImageQualityReachesDdjvu()
        {
            Open(Book);
            string low = Path.Combine(dir, "low.pdf"), high = Path.Combine(dir, "high.pdf");
            Get<NumericUpDown>("qualityNumericUpDown").Value = 25;
            Convert("pdf", low);
            Get<NumericUpDown>("qualityNumericUpDown").Value = 150;
            Convert("pdf", high);
            // Quality 25 must give less than half the bytes of quality 150, which shows the
            // setting reaches the renderer.
            Assert.True(new FileInfo(low).Length * 2 < new FileInfo(high).Length);
        }

        [Fact]
        public void ConvertToTiffWritesOneFileWithThePagesAskedFor()
        {
            Open(Book);
            Get<RadioButton>("rangeRadioButton").Checked = true;
            Get<NumericUpDown>("startNumericUpDown").Value = 2;
            string tiff = Path.Combine(dir, "book.tiff");
            Convert("tiff", tiff);
            Assert.Equal(new[] { "Information: Output file has be successfully created." }, boxes);
            using (Bitmap image = new Bitmap(tiff))
            {
                // A range of 2 to 3 gives one TIFF of two frames, whose sizes are those of pages 2
                // and 3.
                Assert.Equal(2, image.GetFrameCount(FrameDimension.Page));
                for (int frame = 0; frame < 2; frame++)
                {
                    image.SelectActiveFrame(FrameDimension.Page, frame);
                    Assert.Equal(PageSizes[frame + 1], image.Size);
                }
            }
        }

        [Fact]
        public void ConvertToJpgWritesEachPageIntoTheFolderAndOverwritesWhenAsked()
        {
            Open(Book);
            string folder = Path.Combine(dir, "book");
            Convert("jpg", folder);
            Assert.Equal(new[] { "Information: Output files have be successfully created." }, boxes);
            AssertPages(folder, ImageFormat.Jpeg, ".jpg", 1, 2, 3);
            // Only the page folder is created, and no other file is left in the test folder.
            Assert.Equal(new[] { folder }, Directory.GetFileSystemEntries(dir));
            Assert.False(Get<Button>("stopButton").Enabled);

            // A stale page is planted so that the second run finds an existing output.
            File.WriteAllText(Path.Combine(folder, "page - 2.jpg"), "old");
            Convert("jpg", folder);
            // After Yes, the stale text is replaced by a real image, as AssertPages checks by
            // decoding every page.
            Assert.Equal("Question: Some output files already exists, do you want to overwrite it?", boxes[0]);
            AssertPages(folder, ImageFormat.Jpeg, ".jpg", 1, 2, 3);

            // A file that no page renders from leaves no image and claims no success.
            string notDjVu = Path.Combine(dir, "notes.djvu");
            File.WriteAllText(notDjVu, "not a DjVu file");
            Open(notDjVu);
            Get<RadioButton>("rangeRadioButton").Checked = true;
            // The range is set to page 1 alone, so the run asks for exactly one page from the
            // unreadable file.
            Get<NumericUpDown>("endNumericUpDown").Value = 1;
            Convert("jpg", Path.Combine(dir, "none"));
            Assert.Empty(boxes);
            // Directory.GetFiles throws if the folder is missing, so this also requires the folder
            // to be created while it stays empty.
            Assert.Empty(Directory.GetFiles(Path.Combine(dir, "none")));
        }

        [Fact]
        public void ConvertToPngWritesTheListedPagesIntoTheFolder()
        {
            Open(Book);
            Get<RadioButton>("multipleRadioButton").Checked = true;
            Set("multipleTextBox", "3,1");
            string folder = Path.Combine(dir, "book");
            Convert("png", folder);
            Assert.Equal(new[] { "Information: Output files have be successfully created." }, boxes);
            AssertPages(folder, ImageFormat.Png, ".png", 1, 3);
        }

        [Fact]
        public void ConvertToEpubBuildsABookOfEveryPageWithItsImage()
        {
            // A snapshot of the .tmp files already in the temp folder, so that the last assertion
            // finds only files this run left behind.
            string[] temps = Directory.GetFiles(Path.GetTempPath(), "*.tmp");
            Open(Book);
            string epub = Path.Combine(dir, "book.epub");
            Convert("epub", epub);
            Assert.Equal(new[] { "Information: Output file has be successfully created." }, boxes);
            using (ZipArchive zip = new ZipArchive(File.OpenRead(epub)))
            {
                ZipArchiveEntry mimetype = zip.Entries[0];
                Assert.Equal("mimetype", mimetype.FullName);
                // Equal sizes show that mimetype is stored without compression, as EPUB requires
                // of its first entry.
                Assert.Equal(mimetype.Length, mimetype.CompressedLength);
                Assert.Equal("application/epub+zip", new StreamReader(mimetype.Open()).ReadToEnd());

                XNamespace container = "urn:oasis:names:tc:opendocument:xmlns:container", opf = "http://www.idpf.org/2007/opf";
                // The package is found by following container.xml, not by assuming its name.
                string package = XDocument.Load(zip.GetEntry("META-INF/container.xml").Open()).Descendants(container + "rootfile").Single().Attribute("full-path").Value;
                XDocument book = XDocument.Load(zip.GetEntry(package).Open());
                Dictionary<string, string> manifest = book.Descendants(opf + "item").ToDictionary(
                    item => item.Attribute("id").Value, item => Uri.UnescapeDataString(item.Attribute("href").Value));
                // Every zip entry except mimetype, container and package is listed in the
                // manifest, and every manifest item is in the zip. The hrefs are unescaped first,
                // since spaces in names are escaped there.
                Assert.Equal(zip.Entries.Select(entry => entry.FullName).Except(new[] { "mimetype", "META-INF/container.xml", package }).OrderBy(name => name),
                    manifest.Values.OrderBy(name => name));
                // The spine, mapped through the manifest ids, must give the three pages in order.
                Assert.Equal(new[] { "page - 1.html", "page - 2.html", "page - 3.html" },
                    book.Descendants(opf + "itemref").Select(item => manifest[item.Attribute("idref").Value]));
                // The entry stream cannot seek, so up to 1 MiB of it is copied into a MemoryStream
                // before Bitmap reads it.
                for (int page = 1; page <= 3; page++)
                    using (Stream image = zip.GetEntry("images/page - " + page + ".jpg").Open())
                        AssertImage(new MemoryStream(new BinaryReader(image).ReadBytes(1 << 20)), ImageFormat.Jpeg, page);
                Assert.Contains("<img src=\"images/page - 1.jpg\"", new StreamReader(zip.GetEntry("page - 1.html").Open()).ReadToEnd());
            }
            // No new .tmp file may remain in the temp folder after the job.
            Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "*.tmp").Except(temps));
        }

        [Fact]
        public void StopEndsAJpgRunBeforeItsLastPageAndIsDisabledAgain()
        {
            Open(Book);
            bool pressed = false;
            onTick = () =>
            {
                // A disabled Convert button means the job is running. `pressed` makes sure Stop is
                // clicked only once.
                if (!pressed && !Get<Button>("convertButton").Enabled)
                {
                    pressed = true;
                    // The click is posted rather than made inside the tick, so it runs from the
                    // form's message loop. Its question box is then answered Yes by a later tick.
                    form.BeginInvoke(new Action(() => Click("stopButton")));
                }
            };
            string folder = Path.Combine(dir, "book");
            Convert("jpg", folder);
            Assert.Equal(new[] { "Question: Do you want to stop?" }, boxes);
            // Fewer than three images show that the run ended before its last page.
            Assert.True(Directory.GetFiles(folder).Length < 3);
            Assert.True(Get<Button>("convertButton").Enabled && Get<Button>("closeButton").Enabled && Get<GroupBox>("formatGroupBox").Enabled);
            Assert.False(Get<Button>("stopButton").Enabled);
        }

        [Fact]
        public void InputChecksAnswerWithTheirMessageAndWriteNothing()
        {
            // Each refusal must show exactly one information box and leave the test folder empty.
            void Refused(string message)
            {
                boxes.Clear();
                Click("convertButton");
                Assert.Equal(new[] { "Information: " + message }, boxes);
                Assert.Empty(Directory.GetFileSystemEntries(dir));
            }

            Refused("Please select a DjVu file.");
            Set("djvuTextBox", Path.Combine(dir, "missing.djvu"));
            Refused("The DjVu file does not exists.");

            Open(Book);
            Set("outputTextBox", "");
            Refused("Please input a output file name.");
            Get<RadioButton>("pngRadioButton").Checked = true;
            Set("outputTextBox", "");
            Refused("Please input a output folder.");

            Get<RadioButton>("pdfRadioButton").Checked = true;
            Set("outputTextBox", Path.Combine(dir, "book.pdf"));
            Get<RadioButton>("rangeRadioButton").Checked = true;
            Get<NumericUpDown>("startNumericUpDown").Value = 3;
            Get<NumericUpDown>("endNumericUpDown").Value = 2;
            Refused("The End page must be greater than the Start page.");

            Get<RadioButton>("multipleRadioButton").Checked = true;
            // An empty list, a zero with a word, and pages beyond the book's 3 are all refused
            // with the same message.
            foreach (string list in new[] { "", "0,abc", "4,9" })
            {
                Set("multipleTextBox", list);
                Refused("Please input some pages, separated by commas (for example 12,2,36).");
            }

            // ddjvu.exe is looked for beside the application. It is moved aside for one click and
            // moved back in finally, so later checks and tests still find it.
            string ddjvu = Path.Combine(Application.StartupPath, "ddjvu.exe");
            File.Move(ddjvu, ddjvu + ".away");
            try
            {
                Refused("Cannot find ddjvu, please re-install this software.");
            }
            finally
            {
                File.Move(ddjvu + ".away", ddjvu);
            }

            Get<RadioButton>("allPagesRadioButton").Checked = true;
            File.WriteAllText(Path.Combine(dir, "book.pdf"), "old");
            // A No to the overwrite question must leave the old file's text in place. The value
            // holds only for this test's instance.
            reply = DialogResult.No;
            boxes.Clear();
            Click("convertButton");
            Assert.Single(boxes, "Question: The output file \"" + Path.Combine(dir, "book.pdf") + "\" already exists, do you want to overwrite it?");
            Assert.Equal("old", File.ReadAllText(Path.Combine(dir, "book.pdf")));
        }

        [Fact]
        public void TheWebLinkStartsItsAddress()
        {
            // Mono starts a file named like the address from the working folder: a script there
            // stands in for the browser and leaves a mark.
            string mark = Path.Combine(dir, "opened");
            // The label's text becomes the file name of a script in the test folder.
            string link = Path.Combine(dir, Get<LinkLabel>("linkLabel").Text);
            File.WriteAllText(link, "#!/bin/sh\ntouch '" + mark + "'\n");
            Run("chmod", "+x " + link);
            string folder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                // The handler is called directly, with null sender and arguments, while the
                // working folder is the test folder. The folder is restored in finally.
                typeof(ConvertForm).GetMethod("linkLabel_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, null });
            }
            finally
            {
                Environment.CurrentDirectory = folder;
            }
            // The script runs in its own process, so the test polls for the mark for up to 100 ×
            // 100 ms, that is 10 seconds.
            for (int wait = 0; wait < 100 && !File.Exists(mark); wait++)
                System.Threading.Thread.Sleep(100);
            Assert.True(File.Exists(mark));
        }
    }
}
