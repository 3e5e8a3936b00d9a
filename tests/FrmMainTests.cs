/*
 * Tests drive frmMain through its real controls, running every test body on one shared STA thread
 * through Ui. Each test instance gets a fresh temp folder and points XDG_CONFIG_HOME into it, so
 * saved settings land there; Dispose deletes the folder. Dialogs the form opens are handled by a
 * timer: message boxes have their text recorded in messages and are closed, while any other dialog
 * goes to the one-shot answer callback. Batch clicks the import button and pumps events until it
 * is enabled again. Variant writes faulty copies of a sample map, and Tiles, Values and Colours
 * read back the output files and the list's item colours.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsFormsApplication1.Tests
{
    /// <summary>
    /// A new instance is made for each test, so temp, dest, messages, handled and answer are fresh
    /// each time, while Work and its consumer thread are shared by all tests.
    /// </summary>
    public class FrmMainTests : IDisposable
    {
        /// <summary>
        /// Queue of test bodies; the one consumer thread started by the static constructor runs
        /// them one at a time, in the order they were added.
        /// </summary>
        static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        /// <summary>
        /// Folder beside the test assembly holding the sample maps ortho.tmx and iso.tmx and their
        /// tiles.png.
        /// </summary>
        static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each test gets its own folder
        /// name.
        /// </summary>
        readonly string temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Output folder inside temp; it is not created here, so the tests can check that the form
        /// creates it.
        /// </summary>
        readonly string dest;
        /// <summary>
        /// Texts of the message boxes, in the order the timer finds them.
        /// </summary>
        readonly List<string> messages = new List<string>();
        /// <summary>
        /// Dialogs already dealt with, so a box still open on the next 20 ms tick is not recorded
        /// or answered twice.
        /// </summary>
        readonly HashSet<Form> handled = new HashSet<Form>();
        /// <summary>
        /// Reply for the next dialog that is not a message box; it is cleared before it runs, so
        /// each answer is used for one dialog only.
        /// </summary>
        Action<Form> answer;
        /// <summary>
        /// Each Ui call makes a new form, so only what the form saves to disk carries over between
        /// Ui calls in one test.
        /// </summary>
        frmMain form;

        static FrmMainTests()
        {
            Thread thread = new Thread(() =>
            {
                foreach (Action test in Work.GetConsumingEnumerable())
                {
                    test();
                }
            });
            // A background thread does not keep the test process alive once the runner has
            // finished.
            thread.IsBackground = true;
            // Windows Forms needs a single-threaded apartment, and the state must be set before
            // Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public FrmMainTests()
        {
            dest = Path.Combine(temp, "out");
            // Variant and the settings writes need this folder to exist; dest is left for the form
            // to create.
            Directory.CreateDirectory(temp);
            // Mono takes ApplicationData, and so the settings folder, from XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(temp, "config"));
        }

        public void Dispose()
        {
            // The recursive delete removes the config folder, the outputs and the map variants
            // together.
            Directory.Delete(temp, true);
        }

        [Fact]
        public void Start_CreatesSettingsFolderAndLoadsSavedDestination()
        {
            string settings = Path.Combine(temp, "config", "GMSTiledImporter");
            // Creating the form is enough to make the settings folder.
            Ui(() => Assert.True(Directory.Exists(settings)));
            // temp exists, so the next form shows it; dest was never created, so the form after
            // that leaves the box empty, which shows that a saved path is loaded only when its
            // folder exists.
            File.WriteAllText(Path.Combine(settings, "settings.dat"), temp);
            Ui(() => Assert.Equal(temp, Find<TextBox>("DestinationFolderBox").Text));
            File.WriteAllText(Path.Combine(settings, "settings.dat"), dest);
            Ui(() => Assert.Equal("", Find<TextBox>("DestinationFolderBox").Text));
        }

        [Fact]
        public void MapList_AddsEachFileOnceRemovesAndClears()
        {
            // Variant with no fault writes an unchanged copy into temp, so ortho and iso sit in
            // different folders.
            string ortho = Variant("ortho"), iso = Path.Combine(Data, "iso.tmx");
            Ui(() =>
            {
                ListBox list = Find<ListBox>("BatchList");
                list.Items.Add(ortho);
                answer = d =>
                {
                    // Both quoted paths go into one text, so the dialog returns two files; ortho
                    // is already listed, so the expected list holds it once, followed by iso.
                    d.Controls.OfType<ComboBox>().ElementAt(1).Text = "\"" + ortho + "\" \"" + iso + "\"";
                    Click(d, "Open");
                };
                Find<Button>("AddEntryButton").PerformClick();
                Assert.Equal(new[] { ortho, iso }, list.Items.Cast<string>());
                // Removing the selected first entry must leave only iso.
                list.SetSelected(0, true);
                Find<Button>("RemoveButton").PerformClick();
                Assert.Equal(new[] { iso }, list.Items.Cast<string>());
                Find<Button>("ClearButton").PerformClick();
                Assert.Empty(list.Items);
            });
        }

        [Fact]
        public void Destination_IsPickedOrTypedAndCreatedOrRefused()
        {
            Ui(() =>
            {
                TextBox box = Find<TextBox>("DestinationFolderBox");
                answer = d =>
                {
                    TreeView tree = d.Controls.OfType<TreeView>().Single();
                    // The test picks the first child of the first root in the folder dialog's
                    // tree, and the assertion expects that to be the user's Personal folder.
                    tree.SelectedNode = tree.Nodes[0].Nodes[0];
                    Click(d, "OK");
                };
                Find<Button>("DestinationButton").PerformClick();
                Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), box.Text);

                // A typed path that does not exist yet; an empty batch must create it and report 0
                // maps.
                box.Text = dest;
                Batch();
                Assert.True(Directory.Exists(dest));
                Assert.Equal("0 maps converted.", Find<Label>("StatusLabel").Text);

                // A plain file named "file" makes temp/file/sub impossible to create, so the form
                // must refuse with one message and leave the button enabled.
                File.WriteAllText(Path.Combine(temp, "file"), "");
                box.Text = Path.Combine(temp, "file", "sub");
                Find<Button>("ImportMapButton").PerformClick();
                Assert.Equal(new[] { "Invalid Destination Folder path provided!" }, messages);
                Assert.True(Find<Button>("ImportMapButton").Enabled);
            });
        }

        [Fact]
        public void DepthSpacing_SetsInitialDepthStep()
        {
            Ui(() =>
            {
                // A spacing of 250 becomes the initial depth's step, while a spacing of 0 leaves a
                // step of 1000.
                Find<NumericUpDown>("DepthSpacingUpDown").Value = 250;
                Assert.Equal(250, Find<NumericUpDown>("InitialDepthUpDown").Increment);
                Find<NumericUpDown>("DepthSpacingUpDown").Value = 0;
                Assert.Equal(1000, Find<NumericUpDown>("InitialDepthUpDown").Increment);
            });
        }

        [Fact]
        public void Batch_ConvertsOrthogonalAndIsometricMaps()
        {
            Ui(() =>
            {
                // Depth starts at 2000, and the expected tiles below show the depths this produces
                // with a spacing of 300.
                Find<NumericUpDown>("InitialDepthUpDown").Value = 2000;
                Find<NumericUpDown>("DepthSpacingUpDown").Value = 300;
                Find<TextBox>("DestinationFolderBox").Text = dest;
                Find<ListBox>("BatchList").Items.AddRange(new object[] { Path.Combine(Data, "ortho.tmx"), Path.Combine(Data, "iso.tmx") });
                Batch();
                Assert.Equal("2 maps converted.", Find<Label>("StatusLabel").Text);
            });
            // Read after Ui has returned; a clean batch must show no message box at all.
            Assert.Empty(messages);
            // bgName x y xo yo depth scaleX scaleY
            Assert.Equal(new[]
            {
                "ground 0 0 1 1 2000 1 1",
                "ground 32 0 19 19 2000 1 1",
                "ground 16 16 19 1 2000 -1 1",
                "tall 0 -16 16 0 7000 1 1",
                "ground 16 16 1 1 6700 1 -1",
                "ground 48 16 1 1 6700 -1 -1",
            }, Tiles("ortho"));
            // All three iso tiles share depth 2000.
            Assert.Equal(new[] { "iso 16 0 0 0 2000 1 1", "iso 32 8 32 0 2000 1 1", "iso 16 16 0 0 2000 1 1" }, Tiles("iso"));
            XElement room = XDocument.Load(Path.Combine(dest, "iso.room.gmx")).Root;
            Assert.Equal("-1 64 32", Values(room, "isometric", "width", "height"));
            XElement background = XDocument.Load(Path.Combine(dest, "ground.background.gmx")).Root;
            Assert.Equal("16 16 1 1 2 2 73 37 images\\tiles.png",
                Values(background, "tilewidth", "tileheight", "tilexoff", "tileyoff", "tilehsep", "tilevsep", "width", "height", "data"));
            Assert.True(File.Exists(Path.Combine(dest, "tall.background.gmx")));
            Assert.True(File.Exists(Path.Combine(dest, "images", "tiles.png")));
        }

        /// <summary>
        /// Each row gives the fault, the only message expected, the final status text, and whether
        /// the map's list entry is drawn yellow with no room file written; rotated shows its
        /// message but still writes the room.
        /// </summary>
        [Theory]
        [InlineData("encoded", "One or more maps are not in XML format and cannot be processed.", "1 map converted.", true)]
        [InlineData("duplicate", "Two tilesets in a map may not share the same name.", "Operation canceled.", true)]
        [InlineData("missing", "Image missing.png not found!", "Operation canceled.", true)]
        [InlineData("outside", "Tileset name ..\\evil cannot be used as a file name in the destination folder.", "Operation canceled.", true)]
        [InlineData("rotated", "Rotated tiles detected! You cannot properly convert maps with rotated files.\n\nAborting layer.", "1 map converted.", false)]
        public void Batch_ReportsEachFault(string fault, string message, string status, bool failed)
        {
            Ui(() =>
            {
                Find<TextBox>("DestinationFolderBox").Text = dest;
                Find<ListBox>("BatchList").Items.Add(Variant(fault));
                Batch();
                Assert.Equal(status, Find<Label>("StatusLabel").Text);
                // The list holds one item, so Colours returns a single sampled pixel.
                Assert.Equal((failed ? Color.Yellow : Color.White).ToArgb(), Colours(Find<ListBox>("BatchList")).Single());
            });
            Assert.Equal(new[] { message }, messages);
            Assert.Equal(!failed, File.Exists(Path.Combine(dest, fault + ".room.gmx")));
            // The ..\evil tileset name must not place a background file one level up, in temp.
            Assert.False(File.Exists(Path.Combine(temp, "evil.background.gmx")));
        }

        [Fact]
        public void Batch_ReportsWorkerErrorAndNextBatchStartsClean()
        {
            Ui(() =>
            {
                Find<TextBox>("DestinationFolderBox").Text = dest;
                ListBox list = Find<ListBox>("BatchList");
                list.Items.Add(Variant("unreachable"));
                Batch();
                // The failing entry is replaced and the batch run again; it must convert all six
                // tiles with no further message, so a worker error does not carry over into the
                // next batch.
                list.Items[0] = Variant("ortho");
                Batch();
                Assert.Equal("1 map converted.", Find<Label>("StatusLabel").Text);
            });
            // Single shows that only the first batch raised a box, and that its text names the
            // unreachable image path.
            Assert.Contains(Path.Combine("gone", "tiles.png"), messages.Single());
            Assert.Equal(6, Tiles("ortho").Length);
        }

        [Fact]
        public void Batch_MarksTsxAndEncodedMapsFailedAndGoesOn()
        {
            Ui(() =>
            {
                Find<TextBox>("DestinationFolderBox").Text = dest;
                ListBox list = Find<ListBox>("BatchList");
                list.Items.AddRange(new object[] { Variant("encoded"), Variant("tsx"), Variant("ortho") });
                Batch();
                // The encoded and tsx maps are both drawn yellow and ortho white.
                Assert.Equal(new[] { Color.Yellow, Color.Yellow, Color.White }.Select(c => c.ToArgb()), Colours(list));
            });
            // Only the .tsx message is expected here, and ortho still converts all six tiles.
            Assert.Equal(new[] { "One or more maps contains a pointer to .tsx source files and cannot be processed." }, messages);
            Assert.Equal(6, Tiles("ortho").Length);
        }

        [Fact]
        public void About_ShowsProductAndClosesOnOk()
        {
            Ui(() =>
            {
                string shown = null;
                answer = d =>
                {
                    Assert.IsType<AboutBox1>(d);
                    // The text of every label is joined, so the expected string is the product
                    // name followed by "Version" and the version.
                    shown = string.Join(" ", d.Controls.OfType<Label>().Select(l => l.Text));
                    ((Button)d.AcceptButton).PerformClick();
                };
                // The About item is reached through the Help menu, as a user would open it.
                ToolStripMenuItem help = (ToolStripMenuItem)Find<MenuStrip>("menuStrip1").Items["helpToolStripMenuItem"];
                help.DropDownItems["aboutToolStripMenuItem"].PerformClick();
                Assert.Equal("Tiled Importer for Game Maker Studio Version 1.0.0", shown);
            });
        }

        [Fact]
        public void Closing_SavesDestinationUnlessEmpty()
        {
            string settings = Path.Combine(temp, "config", "GMSTiledImporter", "settings.dat");
            Ui(() =>
            {
                Find<TextBox>("DestinationFolderBox").Text = dest;
                // Closing with dest typed writes it to settings.dat.
                form.Close();
            });
            Assert.Equal(dest, File.ReadAllText(settings));
            // dest was never created, so the new form's box is empty, and closing it must leave
            // the saved value unchanged.
            Ui(() => form.Close());
            Assert.Equal(dest, File.ReadAllText(settings));
        }

        /// <summary>
        /// Runs the body with a shown frmMain on the one thread that all the tests share, since
        /// Mono hands the worker's events to the first thread that used Windows Forms. A timer on
        /// that thread records and closes every message box, the worker's too, and hands any
        /// other dialog to the answer set by the test.
        /// </summary>
        void Ui(Action body)
        {
            // Exceptions are caught on the UI thread and thrown again on the test thread, where
            // xunit sees them.
            Exception failure = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            Work.Add(() =>
            {
                // The timer is created on the UI thread, so its ticks also run during a modal
                // dialog's own message loop.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 20 };
                timer.Tick += (s, e) => HandleDialogs();
                timer.Start();
                try
                {
                    form = new frmMain();
                    form.Show();
                    body();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                finally
                {
                    // The timer is stopped first so that no tick handles dialogs while the form
                    // closes.
                    timer.Dispose();
                    // The body may already have closed the form, as the closing test does.
                    if (!form.IsDisposed)
                    {
                        form.Close();
                    }
                    // Set in finally, so the test thread never waits forever when the body throws.
                    done.Set();
                }
            });
            done.Wait();
            if (failure != null)
            {
                // ExceptionDispatchInfo keeps the original stack trace of the failure.
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        void HandleDialogs()
        {
            // The list is copied because closing or opening dialogs changes OpenForms while it is
            // being walked.
            foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
            {
                // Skips the main form, dialogs not yet shown or without a handle, and dialogs
                // already handled; Add returns false for a repeat.
                if (dialog == form || !dialog.Visible || !dialog.IsHandleCreated || !handled.Add(dialog))
                {
                    continue;
                }
                // A form with a private instance field msgbox_text is treated as a message box.
                FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    messages.Add((string)text.GetValue(dialog));
                    // BeginInvoke runs the close after this tick returns, not in the middle of the
                    // loop.
                    dialog.BeginInvoke((Action)dialog.Close);
                }
                else
                {
                    // The reply is taken and cleared before it runs, so a dialog it opens will not
                    // reuse it.
                    Action<Form> reply = answer;
                    answer = null;
                    reply(dialog);
                }
            }
        }

        /// <summary>
        /// Clicks Batch Process and pumps events until the worker has ended.
        /// </summary>
        void Batch()
        {
            Button start = Find<Button>("ImportMapButton");
            start.PerformClick();
            // The button stays disabled while the worker runs; after 60 seconds the assertion
            // below fails the test rather than hanging.
            DateTime until = DateTime.Now.AddSeconds(60);
            while (!start.Enabled && DateTime.Now < until)
            {
                // DoEvents lets the worker's events and the dialog timer run on this thread.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(start.Enabled, "the batch did not end");
        }

        T Find<T>(string name) where T : Control
        {
            // Searches all nested controls; Single throws unless exactly one control has that
            // name.
            return (T)form.Controls.Find(name, true).Single();
        }

        static void Click(Form dialog, string text)
        {
            // First throws if no button has that text.
            dialog.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();
        }

        /// <summary>
        /// Writes ortho.tmx with one fault put in, beside a copy of its image.
        /// </summary>
        string Variant(string fault)
        {
            // Every variant starts from ortho.tmx, and "ortho" matches no case, so that one is an
            // unchanged copy.
            XDocument map = XDocument.Load(Path.Combine(Data, "ortho.tmx"));
            XElement tileset = map.Root.Element("tileset");
            XElement data = map.Root.Element("layer").Element("data");
            switch (fault)
            {
                case "encoded": data.SetAttributeValue("encoding", "csv"); break;
                // Replaces the first tileset's attributes and children with only firstgid 1 and a
                // source pointing to ground.tsx.
                case "tsx": tileset.ReplaceAll(new XAttribute("firstgid", 1), new XAttribute("source", "ground.tsx")); break;
                // The last tileset takes the name ground, which the expected output shows ortho
                // already uses.
                case "duplicate": map.Root.Elements("tileset").Last().SetAttributeValue("name", "ground"); break;
                case "missing": tileset.Element("image").SetAttributeValue("source", "missing.png"); break;
                case "unreachable": tileset.Element("image").SetAttributeValue("source", "gone/tiles.png"); break;
                case "outside": map.Root.Elements("tileset").Last().SetAttributeValue("name", "..\\evil"); break;
                // Changes the first tile's gid to the value this case uses to trigger the
                // rotated-tiles message.
                case "rotated": data.Element("tile").SetAttributeValue("gid", 0x20000001); break;
            }
            // Named after the fault, so the room file is written as fault.room.gmx.
            string path = Path.Combine(temp, fault + ".tmx");
            map.Save(path);
            // The image is copied beside the map so its relative source resolves, except in the
            // missing and unreachable cases; the overwrite flag lets repeated calls copy it again.
            File.Copy(Path.Combine(Data, "tiles.png"), Path.Combine(temp, "tiles.png"), true);
            return path;
        }

        string[] Tiles(string map)
        {
            // Tiles are read in document order; a missing attribute casts to null, which
            // string.Join writes as empty.
            return XDocument.Load(Path.Combine(dest, map + ".room.gmx")).Descendants("tile")
                .Select(t => string.Join(" ", new[] { "bgName", "x", "y", "xo", "yo", "depth", "scaleX", "scaleY" }.Select(a => (string)t.Attribute(a))))
                .ToArray();
        }

        static string Values(XElement parent, params string[] names)
        {
            // Child elements are joined in the order given; a missing element becomes an empty
            // field.
            return string.Join(" ", names.Select(n => (string)parent.Element(n)));
        }

        static IEnumerable<int> Colours(ListBox list)
        {
            Bitmap bitmap = new Bitmap(list.Width, list.Height);
            // Draws the whole list into a bitmap so each item's background can be read.
            list.DrawToBitmap(bitmap, new Rectangle(Point.Empty, list.Size));
            return Enumerable.Range(0, list.Items.Count).Select(i =>
            {
                Rectangle item = list.GetItemRectangle(i);
                // Samples a pixel 5 pixels in from the item's right edge at half its height, and
                // returns it as an ARGB value for comparison with Color.ToArgb.
                return bitmap.GetPixel(item.Right - 5, item.Top + item.Height / 2).ToArgb();
            }).ToList();
        }
    }
}
