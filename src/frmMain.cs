using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Forms;
using System.IO;

namespace WindowsFormsApplication1
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Per-map tileset tables keyed by tileset name, filled by generateNewGMSBackground and
        /// cleared before each map.
        /// </summary>
        SortedList<string, int> listBGFirstGID = new SortedList<string, int>();
        SortedList<string, int> listBGWidth = new SortedList<string, int>();
        SortedList<string, int> listBGHeight = new SortedList<string, int>();
        Dictionary<string, int> mapBGImageWidth = new Dictionary<string, int>();
        Dictionary<string, int> mapBGMargin = new Dictionary<string, int>();
        Dictionary<string, int> mapBGSpacing = new Dictionary<string, int>();
        Dictionary<string, int> mapBGOffset = new Dictionary<string, int>();
        /// <summary>
        /// Maps keyed by full path, with their roomStatus from the last batch, used to colour the
        /// list.
        /// </summary>
        Dictionary<string, int> batchRoomSuccessfullyProcessed = new Dictionary<string, int>();
        string appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\GMSTiledImporter";
        string currentProcessingDirectory = "";

        enum roomStatus
        {
            fail,
            success,
        }

        private delegate void SetTextCallback(string text);

        public frmMain()
        {
            InitializeComponent();
            StatusLabel.Text = "";
            bw.WorkerSupportsCancellation = true;
            bw.WorkerReportsProgress = true;
        }

        /// <summary>
        /// Runs on the worker thread; all the conversion work happens in processMaps.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Abort the operation if the user has canceled.
            // Note that a call to CancelAsync may have set
            // CancellationPending to true just after the
            // last invocation of this method exits, so this
            // code will not have the opportunity to set the 
            // DoWorkEventArgs.Cancel flag to true. This means
            // that RunWorkerCompletedEventArgs.Cancelled will
            // not be set to true in your RunWorkerCompleted
            // event handler. This is a race condition.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
                this.processMaps(sender, e);
            }
        }

        private void ImportMapButton_Click(object sender, EventArgs e)
        {
            bool formIsValid = true;
            if (!Directory.Exists(DestinationFolderBox.Text))
            {
                try
                {
                    Directory.CreateDirectory(DestinationFolderBox.Text);
                }
                catch (Exception)
                {
                    MessageBox.Show("Invalid Destination Folder path provided!", "Tiled Importer for Game Maker Studio", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    formIsValid = false;
                }
            }

            if (formIsValid)
            {
                // The previous results are cleared so that list colours reflect only this run.
                batchRoomSuccessfullyProcessed.Clear();
                // Start the asynchronous operation.
                if (bw.IsBusy != true)
                {                    
                    bw.RunWorkerAsync();                    
                }
                toggleControls(false);
            }
        }

        /// <summary>
        /// Loads a .tmx file as XML without processing DTDs or resolving external resources.
        /// </summary>
        private XDocument loadTiledMap(string path)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are skipped and no resolver is set, so loading a map never fetches external
            // entities or documents.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(path, settings))
            {
                return XDocument.Load(reader);
            }
        }

        private void processMaps(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            float totalProgressUnits = 0;
            float currentUnits = 0;
            XDocument tiledMap;
            short error = 0;
            int roomsProcessed = 0;

            // The first pass loads every map only to size the progress bar. Each map counts 4
            // units plus 1 unit per tileset.
            foreach (var item in BatchList.Items)
            {
                tiledMap = loadTiledMap(item.ToString());
                var tilesets = from ts in tiledMap.Descendants("tileset") select ts;

                foreach (XElement xe in tilesets.ToList())
                {
                    totalProgressUnits++;
                }
                totalProgressUnits += 4;
            }
            foreach (var item in BatchList.Items)
            {
                // Abort the operation if the user has canceled.
                // Note that a call to CancelAsync may have set
                // CancellationPending to true just after the
                // last invocation of this method exits, so this
                // code will not have the opportunity to set the 
                // DoWorkEventArgs.Cancel flag to true. This means
                // that RunWorkerCompletedEventArgs.Cancelled will
                // not be set to true in your RunWorkerCompleted
                // event handler. This is a race condition.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                else
                {
                    tiledMap = loadTiledMap(item.ToString());
                    // These are the 4 fixed units for this map; each tileset adds 1 more below.
                    currentUnits += 4;
                    // Only the first layer's <data> is checked. An encoding attribute (csv or
                    // base64) means there are no <tile> elements to read, so the map is marked as
                    // failed and drawn yellow in the list. So is a map whose tileset points to a
                    // .tsx file, whose tiles and image are not in the map.
                    var mapEncoding = tiledMap.Element("map").Element("layer").Element("data").Attribute("encoding");
                    bool tsxSource = tiledMap.Descendants("tileset").Any(ts => ts.Attribute("source") != null);
                    if (mapEncoding != null || tsxSource)
                    {
                        // The list is drawn on the UI thread while this worker adds results.
                        lock (batchRoomSuccessfullyProcessed)
                        {
                            batchRoomSuccessfullyProcessed.Add(item.ToString(), (int)roomStatus.fail);
                        }
                        error = (short)(mapEncoding != null ? 1 : 2);
                        worker.ReportProgress((int)(100 * (currentUnits / totalProgressUnits)));
                    }
                    else
                    {
                        SetText("Preparing " + Path.GetFileNameWithoutExtension(item.ToString()) + ".tmx...");
                        // Relative image paths in the tilesets are resolved against this folder,
                        // so it must be set before generateNewGMSBackground runs.
                        currentProcessingDirectory = Path.GetDirectoryName(item.ToString());

                        // The tileset tables are per map, because firstgid values differ between
                        // maps. Clearing them before each map lets it reuse tileset names without
                        // tripping the duplicate-name check, even after a batch that ended early.
                        listBGFirstGID.Clear();
                        listBGWidth.Clear();
                        listBGHeight.Clear();
                        mapBGImageWidth.Clear();
                        mapBGMargin.Clear();
                        mapBGSpacing.Clear();
                        var tilesets = from ts in tiledMap.Descendants("tileset") select ts;                        

                        foreach (XElement xe in tilesets.ToList())
                        {
                            this.generateNewGMSBackground(xe);
                            currentUnits++;
                            worker.ReportProgress((int)(100 * (currentUnits / totalProgressUnits)));
                        }

                        // A tileset error requests cancellation. The room would lack that tileset,
                        // so none is written and the map is recorded as failed.
                        bool tilesetFailed = worker.CancellationPending;
                        if (!tilesetFailed)
                        {
                            this.generateNewGMSRoom(Path.GetFileNameWithoutExtension(item.ToString()), tiledMap);
                        }
                        lock (batchRoomSuccessfullyProcessed)
                        {
                            batchRoomSuccessfullyProcessed.Add(item.ToString(), (int)(tilesetFailed ? roomStatus.fail : roomStatus.success));
                        }
                        worker.ReportProgress((int)(100 * (currentUnits / totalProgressUnits)));
                    }
                    roomsProcessed++;
                }                                
            }
            // The count includes maps that were marked as failed.
            if (roomsProcessed == 1)
            {
                SetText(roomsProcessed.ToString() + " map converted.");
            }
            else
            {
                SetText(roomsProcessed.ToString() + " maps converted.");
            }
            
            if (worker.CancellationPending == true)
            {
                SetText("Operation canceled.");
            }

            if (error == 1)
            {
                MessageBox.Show("One or more maps are not in XML format and cannot be processed.", "Tiled Importer for Game Maker Studio", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            }
            else if (error == 2)
            {
                MessageBox.Show("One or more maps contains a pointer to .tsx source files and cannot be processed.", "Tiled Importer for Game Maker Studio", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            }
        }

        private void generateNewGMSRoom(string filename, XDocument tiledMap)
        {
            //Variables pertaining to the entire map
            int bgImageWidth;
            int gmsTilesPlaced = 0;

            //Variables pertaining to the map's tilesets
            int bgMargin;
            int bgSpacing;
            
            //Variables pertaining to each non-empty tile in a map layer's <data/>
            int bgWidth;
            int bgHeight;
            int tileX;
            int tileY;
            long tileGID;
            string tileBGName;
            int tileBGFirstGID;

            // One room file is written per <map> element, named after the .tmx file. The tileset
            // tables must already be filled for this map by generateNewGMSBackground.
            foreach (XElement xe in tiledMap.Descendants("map").ToList()) //Area that will be written by the GMS Room Editor
            {
                //Used by the tileset
                int tilewidth = (int)xe.Attribute("tilewidth");
                int tileheight = (int)xe.Attribute("tileheight");

                //Used by the Map and Layer
                int columns = (int)xe.Attribute("width");
                int rows = (int)xe.Attribute("height");

                int totalWidth = columns * tilewidth;
                int totalHeight = rows * tileheight;

                int baseX = 0;
                int baseY = 0;

                string isometric = "0";

                //Orientation placeholder
                if ((string)xe.Attribute("orientation") == "isometric")
                {
                    isometric = "-1";
                    // An isometric diamond spans (width + height) half-tiles in each direction.
                    // Example: a 10x10 map with 64x32 tiles gives a room of 640 by 320.
                    totalWidth = (columns + rows) * (tilewidth / 2);
                    totalHeight = (columns + rows) * (tileheight / 2);
                    // The top corner of the diamond, tile (0,0), is shifted right by (height - 1)
                    // half-tiles so that the leftmost row starts at x 0.
                    baseX = ((rows - 1) * (tilewidth / 2));
                }

                //General attributes for the room
                XDocument GMSmap = new XDocument(
                      new XComment("Generated by Tiled Importer for Game Maker Studio"),
                      new XElement("room",
                        new XElement("caption", ""),
                        new XElement("width", totalWidth),
                        new XElement("height", totalHeight),
                        new XElement("vsnap", tileheight),
                        new XElement("hsnap", tilewidth),
                        new XElement("isometric", isometric),
                        new XElement("speed", "30"),
                        new XElement("persistent", "0"),
                        new XElement("colour", "0"),
                        new XElement("showcolour", "-1"),
                        new XElement("code", ""),
                        new XElement("enableViews", "0"),
                        new XElement("clearViewBackground", "-1"),
                        new XElement("makerSettings",
                            new XElement("isSet", "0"),
                            new XElement("w", "0"),
                            new XElement("h", "0"),
                            new XElement("showGrid", "0"),
                            new XElement("showObjects", "0"),
                            new XElement("showTiles", "0"),
                            new XElement("showBackgrounds", "0"),
                            new XElement("showForegrounds", "0"),
                            new XElement("showViews", "0"),
                            new XElement("deleteUnderlyingObj", "0"),
                            new XElement("deleteUnderlyingTiles", "0"),
                            new XElement("page", "0"),
                            new XElement("xoffset", "0"),
                            new XElement("yoffset", "0")
                        ),
                        new XElement("backgrounds", ""),
                        new XElement("views", ""),
                        new XElement("tiles", ""),
                        new XElement("PhysicsWorld", "0"),
                        new XElement("PhysicsWorldTop", "0"),
                        new XElement("PhysicsWorldLeft", "0"),
                        new XElement("PhysicsWorldRight", totalWidth),
                        new XElement("PhysicsWorldBottom", totalHeight),
                        new XElement("PhysicsWorldGravityX", "0"),
                        new XElement("PhysicsWorldGravityY", "10"),
                        new XElement("PhysicsWorldPixToMeters", "0.100000001490116")
                      )
                    );

                //Backgrounds and Views aren't used, so they can be defaulted (8 backgrounds, 8 views)
                XElement basicRoomConfig = GMSmap.Element("room").Element("backgrounds");
                // The room file always carries 8 background and 8 view slots, all disabled.
                for (int i = 0; i < 8; i++)
                {
                    basicRoomConfig.Add(
                        new XElement("background",
                            new XAttribute("visible", "0"),
                            new XAttribute("foreground", "0"),
                            new XAttribute("name", "0"),
                            new XAttribute("x", "0"),
                            new XAttribute("y", "0"),
                            new XAttribute("htiled", "-1"),
                            new XAttribute("vtiled", "-1"),
                            new XAttribute("hspeed", "0"),
                            new XAttribute("vspeed", "0"),
                            new XAttribute("stretch", "0")
                        )
                    );
                }
                basicRoomConfig = GMSmap.Element("room").Element("views");
                for (int i = 0; i < 8; i++)
                {
                    basicRoomConfig.Add(
                        new XElement("view",
                            new XAttribute("visible", "0"),
                            new XAttribute("objName", ""),
                            new XAttribute("xview", "0"),
                            new XAttribute("yview", "0"),
                            new XAttribute("wview", totalWidth),
                            new XAttribute("hview", totalHeight),
                            new XAttribute("xport", "0"),
                            new XAttribute("yport", "0"),
                            new XAttribute("wport", totalWidth),
                            new XAttribute("hport", totalHeight),
                            new XAttribute("hborder", tilewidth),
                            new XAttribute("vborder", tileheight),
                            new XAttribute("hspeed", "-1"),
                            new XAttribute("vspeed", "-1")
                        )
                    );
                }
                basicRoomConfig = GMSmap.Element("room").Element("tiles");

                int startingDepth = (int)InitialDepthUpDown.Value;
                int currentDepth = startingDepth;
                int depthStep = (int)DepthSpacingUpDown.Value;
                // This is the base for tile ids and names in the room file.
                int bgId = 10000001;

                var layers = from layer in tiledMap.Descendants("layer") select layer;

                foreach (XElement xlayer in layers.ToList()) //For each layer in the map
                {
                    int columnsInLayer = (int)xlayer.Attribute("width"); //Get the width of the layer
                    int rowsInLayer = (int)xlayer.Attribute("height"); //Get the height of the layer

                    // A layer without properties keeps the depth carried over from the previous
                    // layer.
                    if (xlayer.Element("properties") != null) //Check to see if the layer has a properties attribute
                    {
                        var layerProperties = from p in xlayer.Element("properties").Descendants("property") select p; //Check to see if the layer has a property attribute

                        // Properties not named "depth" leave the depth as it is.
                        foreach (XElement xprop in layerProperties) //For each property a layer has... (We are looking for "depth")
                        {
                            if ((string)xprop.Attribute("name") == "depth") //If "depth" is found, the layer has a forced depth in Tiled
                            {
                                currentDepth = (int)xprop.Attribute("value"); //Assign the layer the forced depth
                            }
                        }
                    }

                    tileX = 0; //Horizontal placement of tiles on the layer ** Is checked after each tileGID is retrieved **
                    tileY = 0; //Vertical placement of tiles on the layer ** Is checked after each tileGID is retrieved **

                    // Only layers stored as plain <tile> elements are read. Encoded data is
                    // filtered out before this point by processMaps.
                    var layerTiles = from p in xlayer.Element("data").Descendants("tile") select p; //Target any available tile per layer

                    foreach (XElement xtile in layerTiles.ToList())
                    {
                        tileGID = (long?)xtile.Attribute("gid") ?? 0; //Get the GID of the tile in question

                        if (tileGID > 0) //Check to see if the tile is not blank
                        {
                            tileBGName = "";
                            tileBGFirstGID = 0;
                            long bitFlags = 0;

                            // Bits 31, 30 and 29 of a TMX GID are the horizontal flip, vertical
                            // flip and diagonal flags, so any GID above 0x20000000 carries at
                            // least one flag.
                            if (tileGID > 0x20000000) //0x20000000 = 536870912, the minimum value of bit 29, the TMX flip bit
                            {
                                bitFlags = (tileGID & 0xC0000000); //0xC0000000 = 3221225472, all bits that belong to the tileset's bit flags
                                // After the shift, 2 means horizontal flip, 1 means vertical flip
                                // and 3 means both, which is what the scale checks below expect.
                                bitFlags >>= 30; //Each bit flag must now be at least 0x1 to be registered, shift by 30 places

                                // Bit 29 is the diagonal flag that Tiled uses for rotation; a room
                                // tile has only two scale values, so the rest of the layer's tiles
                                // are skipped.
                                if ((tileGID & 0x20000000) == 0x20000000)
                                {
                                    MessageBox.Show("Rotated tiles detected! You cannot properly convert maps with rotated files.\n\nAborting layer.", "Tiled Importer for Game Maker Studio", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                                    break;
                                }
                                // Only after the flag bits are cleared can the GID be matched
                                // against tileset firstgid values.
                                tileGID &= 0x1FFFFFFF; //0x1FFFFFFF = 536870911, all bits that do not pertain to a value in the tileset
                            }

                            int scaleX; //Horizontal flip
                            int scaleY; //Vertical flip

                            if (bitFlags == 3) //Flipped horizontally and vertically
                            {
                                scaleX = -1;
                                scaleY = -1;
                            }
                            else if (bitFlags == 2) //Flipped only horizontally
                            {
                                scaleX = -1;
                                scaleY = 1;
                            }
                            else if (bitFlags == 1)//Flipped only vertically
                            {
                                scaleX = 1;
                                scaleY = -1;
                            }
                            else//No flip
                            {
                                scaleX = 1;
                                scaleY = 1;
                            }

                            // listBGFirstGID is sorted by tileset name, not by firstgid, so the
                            // whole list is scanned. The owner is the tileset with the largest
                            // firstgid that is still not above the tile's GID. Example: firstgids
                            // 1 and 65 with GID 70 select the second tileset.
                            long highestFirstGID = 0;
                            foreach (KeyValuePair<string, int> bgFGID in listBGFirstGID) //For every background found in the map...
                            {
                                if (tileGID >= bgFGID.Value && highestFirstGID < bgFGID.Value) //And if the tile's GID is higher than the background's FGID, and the FGID of the previously found background...
                                {
                                    highestFirstGID = bgFGID.Value;
                                    tileBGName = bgFGID.Key; // The name of the target background
                                    tileBGFirstGID = bgFGID.Value; //GID of the first background
                                }
                            }

                            listBGWidth.TryGetValue(tileBGName, out bgWidth); //Get the tile width of the target background
                            listBGHeight.TryGetValue(tileBGName, out bgHeight); //Get the tile height of the target background
                            mapBGImageWidth.TryGetValue(tileBGName, out bgImageWidth); //Get the image width of the target background
                            mapBGMargin.TryGetValue(tileBGName, out bgMargin); //Get the margin of the target background
                            mapBGSpacing.TryGetValue(tileBGName, out bgSpacing); //Get the spacing of the target background

                            // Subtracting firstgid makes the first tile of the tileset index 0.
                            long tileIndex = tileGID - tileBGFirstGID; //Normalizes GIDs to a starting tile value, which makes subsequent calculations easier
                            // Tiles per tileset row; the last tile has no spacing after it. Example:
                            // a 256 px image, margin 0, 32 px tiles and spacing 0 give 8 columns.
                            double tilesPerRow = Math.Floor((double)(bgImageWidth - bgMargin + bgSpacing) / (bgWidth + bgSpacing)); //Calculates how many tiles are on each row of the tileset
                            // Continuing the example, firstgid 1 and GID 11 give index 10, so the
                            // tile is in column 2 and row 1. That places xo at 64 and yo at 32.
                            long xpos = (tileIndex % (int)tilesPerRow); //Which column of the tileset the tile exists in
                            long ypos = (tileIndex / (int)tilesPerRow); //Which row of the tileset the tile exists in
                            long bgToXOrigin = (xpos * (bgWidth + bgSpacing) + bgMargin); //Calculate the X value of the tile in the sprite
                            long bgToYOrigin = (ypos * (bgHeight + bgSpacing) + bgMargin); //Calculate the Y value of the tile in the sprite

                            int roomX;
                            int roomY;

                            if (isometric == "-1")
                            {
                                // Isometric cells step half a tile right and down per column, and
                                // half a tile left and down per row. Example: a 10x10 map with
                                // 64x32 tiles gives baseX 288, so tile (0,0) sits at x 288 for a
                                // 64 px wide tile image. Wider tile images are centred on the
                                // cell.
                                roomX = baseX - (tileY * (tilewidth / 2)) + (tileX * (tilewidth / 2)) - ((bgWidth - tilewidth) / 2); //If isometric, normalize x to a center of 0 and base it on the width of the tile
                                roomY = baseY + (tileY * (tileheight / 2)) + (tileX * (tileheight / 2)) - ((bgHeight - tileheight) / 2); // If isometric, normalize y to 0 and base it on the height of the tile
                            }
                            else
                            {
                                roomX = (tileX * tilewidth);
                                // Tiles taller than the map grid are anchored to the bottom of
                                // their cell. Example: tileheight 16, bgHeight 32 and row 3 give y
                                // 32 rather than 48.
                                roomY = (tileY * tileheight) - (bgHeight - tileheight);

                                // A negative scale mirrors the tile around its origin, so the
                                // origin is moved by the tile size to keep the mirrored image
                                // inside the same cell.
                                if (scaleX != 1 && scaleY != 1) //Horizontal and vertical flip, add width and height accordingly
                                {
                                    roomX += bgWidth;
                                    roomY += bgHeight;
                                }
                                else if (scaleX != 1) //Horizontal flip, add width accordingly
                                {
                                    roomX += bgWidth;
                                }
                                else if (scaleY != 1) //Vertical flip, add height accordingly
                                {
                                    roomY += bgHeight;
                                }
                            }

                            basicRoomConfig.Add(new XElement("tile", //Write a tile to the new file
                                new XAttribute("bgName", tileBGName), // "background/bg_old"
                                new XAttribute("x", roomX), // xLayer * tilewidth
                                new XAttribute("y", roomY), // yLayer * tileheight
                                new XAttribute("w", bgWidth), // bgWidth
                                new XAttribute("h", bgHeight), // bgHeight
                                new XAttribute("xo", bgToXOrigin), // x origin on old background 
                                new XAttribute("yo", bgToYOrigin), // y origin on old background
                                new XAttribute("id", gmsTilesPlaced + bgId), // tile id, these go in numerical order
                                new XAttribute("name", "tiled_" + (gmsTilesPlaced + bgId).ToString()), //file_name
                                new XAttribute("depth", currentDepth), //depth
                                new XAttribute("locked", "0"),
                                new XAttribute("colour", "4294967295"), //This is set to white
                                new XAttribute("scaleX", scaleX),
                                new XAttribute("scaleY", scaleY)
                            ));
                            gmsTilesPlaced++;
                        }
                        // Rows wrap at the map's column count, not at the layer's own width read
                        // above. Empty tiles (GID 0) still advance the position.
                        tileX++;
                        if (tileX >= columns)
                        {
                            tileY++;
                            tileX = 0;
                        }
                    }
                    // Each layer gets depthStep less depth than the one before. A forced "depth"
                    // property resets the start for that layer, and layers after it continue
                    // counting down from the forced value.
                    currentDepth -= depthStep; // Change the depth value for the group of tiles created from the last seen floor
                }
                GMSmap.Save(DestinationFolderBox.Text + "\\" + filename + ".room.gmx");
            }
        }

        /// <summary>
        /// Registers one tileset's size, margin and spacing for tile placement, copies its image
        /// and writes a matching .background.gmx. On error it requests cancellation of the batch.
        /// </summary>
        private void generateNewGMSBackground(XElement xe) //Used when new tilesets are spotted
        {
            string bgName = (string)xe.Attribute("name");
            string gmsBackgroundPath = bgName + ".background.gmx";

            // The tileset name becomes part of the output file name. A name containing separators
            // or ".." could otherwise write outside the destination folder.
            if (!isInsideFolder(DestinationFolderBox.Text, DestinationFolderBox.Text + "\\" + gmsBackgroundPath))
            {
                MessageBox.Show("Tileset name " + bgName + " cannot be used as a file name in the destination folder.", "Tiled Importer for Game Maker Studio", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                bw.CancelAsync();
                return;
            }

            // Tilesets are keyed by name, so two tilesets in one map with the same name cannot be
            // told apart when tiles are placed.
            if (!listBGFirstGID.ContainsKey(bgName))
            {
                listBGFirstGID.Add(bgName,(int)xe.Attribute("firstgid"));
                listBGWidth.Add(bgName, (int)xe.Attribute("tilewidth"));
                listBGHeight.Add(bgName, (int)xe.Attribute("tileheight"));
            }
            else{
                MessageBox.Show("Two tilesets in a map may not share the same name.", "Tiled Importer for Game Maker Studio", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                bw.CancelAsync();
                return;
            }

            int tileWidth = (int)xe.Attribute("tilewidth");
            int tileHeight = (int)xe.Attribute("tileheight");

            int spacingX;
            int spacingY;
            int marginX;
            int marginY;

            // TMX has a single spacing and margin value, so the X and Y values are the same.
            if (xe.Attribute("spacing") != null)
            {
                spacingX = (int)xe.Attribute("spacing");
                spacingY = (int)xe.Attribute("spacing");
            }
            else
            {
                spacingX = 0;
                spacingY = 0;
            }
            if (xe.Attribute("margin") != null)
            {
                marginX = (int)xe.Attribute("margin");
                marginY = (int)xe.Attribute("margin");
            }
            else
            {
                marginX = 0;
                marginY = 0;
            }
            if (!mapBGMargin.ContainsKey(bgName))
            {
                mapBGMargin.Add(bgName, marginX);
            }
            if (!mapBGSpacing.ContainsKey(bgName))
            {
                mapBGSpacing.Add(bgName, spacingX);
            }

            int sourceWidth = 0;
            int sourceHeight = 0;
            string filePath = "";

            if (xe.Element("image") != null)
            {
                filePath = (string)xe.Element("image").Attribute("source");
                sourceWidth = (int)xe.Element("image").Attribute("width");
                sourceHeight = (int)xe.Element("image").Attribute("height");

                // Images are copied flat into "images", keeping only the file name, and any
                // existing file is overwritten.
                filePath = filePath.Replace("/", "\\");

                if (!mapBGImageWidth.ContainsKey(bgName))
                {
                    mapBGImageWidth.Add(bgName, sourceWidth);
                }

                try
                {
                    if (!Directory.Exists(DestinationFolderBox.Text + "\\images"))
                    {
                        Directory.CreateDirectory(DestinationFolderBox.Text + "\\images");
                    }
                    // Paths starting with ".." or without a drive letter are taken as relative to
                    // the .tmx folder. A path like "C:\..." is copied as is.
                    if (filePath.Substring(0, 2) == ".." || filePath.Substring(1, 1) != ":")
                    {
                        File.Copy(currentProcessingDirectory + "\\" + filePath, DestinationFolderBox.Text + "\\images\\" + Path.GetFileName(filePath), true);
                    }
                    else
                    {
                        File.Copy(filePath, DestinationFolderBox.Text + "\\images\\" + Path.GetFileName(filePath), true);
                    }
                }
                catch (FileNotFoundException)
                {
                    MessageBox.Show("Image " + filePath + " not found!", "Tiled Importer for Game Maker Studio", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    bw.CancelAsync();
                    return;
                }
            }

            XDocument GMSBackground = new XDocument(
              new XComment("Generated by Tiled Importer for Game Maker Studio"),
              new XElement("background",
                new XElement("istileset", "-1"),
                  new XElement("tilewidth", tileWidth),
                  new XElement("tileheight", tileHeight),
                  new XElement("tilexoff", marginX),
                  new XElement("tileyoff", marginY),
                  new XElement("tilehsep", spacingX),
                  new XElement("tilevsep", spacingY),
                  new XElement("HTile", "-1"),
                  new XElement("VTile", "-1"),
                  new XElement("TextureGroups",
                    new XElement("TextureGroup0",
                      0
                    )
                  ),
                  new XElement("For3D", "0"),
                  new XElement("width", sourceWidth),
                  new XElement("height", sourceHeight),
                  new XElement("data", "images\\" + Path.GetFileName(filePath))
                )
              );
            GMSBackground.Save(DestinationFolderBox.Text + "\\" + gmsBackgroundPath);
        }

        private bool isInsideFolder(string folder, string path)
        {
            // The trailing separator keeps a sibling folder such as "C:\out2" from passing as
            // inside "C:\out".
            string baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog mapDialog = new OpenFileDialog();
            mapDialog.Multiselect = true;
            mapDialog.Filter = "Tiled Map Files|*.tmx";
            mapDialog.FilterIndex = 0;

            if (mapDialog.ShowDialog() == DialogResult.OK)
            {
                // The set drops files that are already in the list. The list is then rebuilt from
                // the set.
                HashSet<string> mapPaths = new HashSet<string>();
                foreach (string filename in mapDialog.FileNames)
                {
                    mapPaths.Add(filename);
                }

                foreach (var item in BatchList.Items)
                {
                    mapPaths.Add(item.ToString());
                }
                BatchList.Items.Clear();

                foreach (string filepath in mapPaths)
                {
                    BatchList.Items.Add(filepath);
                }

            }
        }

        private void GMSFolderButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog destFolder = new FolderBrowserDialog();

            if (destFolder.ShowDialog() == DialogResult.OK)
            {
                DestinationFolderBox.Text = destFolder.SelectedPath;
            }
        }

        private void RemoveButton_Click(object sender, EventArgs e)
        {
            ListBox.SelectedObjectCollection selectedMaps = BatchList.SelectedItems;

            if (BatchList.SelectedIndex != -1)
            {
                // Removal goes backwards because SelectedItems shrinks as each item leaves the
                // list.
                for (int i = selectedMaps.Count - 1; i >= 0; i--)
                {
                    if (batchRoomSuccessfullyProcessed.ContainsKey(selectedMaps[i].ToString()))
                    {
                        batchRoomSuccessfullyProcessed.Remove(selectedMaps[i].ToString());                        
                    }
                    BatchList.Items.Remove(selectedMaps[i]);
                }
            }            
        }

        private void DepthSpacingUpDown_ValueChanged(object sender, EventArgs e)
        {
            // The initial depth spinner steps by the layer spacing, so start values line up with
            // layer depths. A spacing of 0 falls back to a step of 1000.
            if (DepthSpacingUpDown.Value > 0)
            {
                InitialDepthUpDown.Increment = DepthSpacingUpDown.Value;
            }
            else
            {
                InitialDepthUpDown.Increment = 1000;
            }
        }

        private void BatchList_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();

            Graphics g = e.Graphics;
            ListBox lstbx = (ListBox)sender;            
            bool isItemSelected = ((e.State & DrawItemState.Selected) == DrawItemState.Selected);

            if (e.Index >= 0)
            {
                SolidBrush ItemBrush;
                // Maps with no recorded result count as successful and are drawn white; only
                // failed maps are drawn yellow.
                if (getRoomSuccessfullyProcessed(lstbx.Items[e.Index].ToString()))
                {
                    ItemBrush = new SolidBrush(isItemSelected ? Color.AliceBlue : Color.White);
                }
                else
                {
                    ItemBrush = new SolidBrush(isItemSelected ? Color.Goldenrod : Color.Yellow);
                }
                g.FillRectangle(ItemBrush, e.Bounds);
                g.DrawString(lstbx.Items[e.Index].ToString(), e.Font, Brushes.Black, new PointF(e.Bounds.X, e.Bounds.Y));
                e.DrawFocusRectangle();
                ItemBrush.Dispose();
            }
        }

        private bool getRoomSuccessfullyProcessed(string room)
        {
            // Returns false only for maps recorded as failed in the last run.
            int wasProcessed;
            bool recorded;
            lock (batchRoomSuccessfullyProcessed)
            {
                recorded = batchRoomSuccessfullyProcessed.TryGetValue(room, out wasProcessed);
            }
            if (recorded)
            {
                if (wasProcessed == (int)roomStatus.success)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        private void ClearButton_Click(object sender, EventArgs e)
        {
            batchRoomSuccessfullyProcessed.Clear();
            BatchList.Items.Clear();
        }

        #region Misc Forms/GUI Events
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            TaskProgress.Value = e.ProgressPercentage;
        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after the batch, whether it finished, was cancelled or threw.
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, "Tiled Importer for Game Maker Studio", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            }
            TaskProgress.Value = 0;
            toggleControls(true);
            BatchList.Refresh();
        }

        private void toggleControls(bool toggle)
        {
            ImportMapButton.Enabled = toggle;
            DestinationFolderBox.Enabled = toggle;
            DestinationButton.Enabled = toggle;
            AddEntryButton.Enabled = toggle;
            ClearButton.Enabled = toggle;
            RemoveButton.Enabled = toggle;
            InitialDepthUpDown.Enabled = toggle;
            DepthSpacingUpDown.Enabled = toggle;
        }

        private void SetText(string text)
        {
            // InvokeRequired required compares the thread ID of the
            // calling thread to the thread ID of the creating thread.
            // If these threads are different, it returns true.
            try
            {
                // processMaps runs on the worker thread, so label updates are marshalled to the UI
                // thread through Invoke.
                if (this.StatusLabel.InvokeRequired)
                {
                    SetTextCallback d = new SetTextCallback(SetText);
                    this.Invoke(d, new object[] { text });
                }
                else
                {
                    this.StatusLabel.Text = text;
                }
            }
            catch (Exception)
            {

            }                        
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Environment.Exit(0);
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox1 about = new AboutBox1();
            about.ShowDialog();
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            if (!Directory.Exists(appdata))
            {
                Directory.CreateDirectory(appdata);
            }
            // The file holds only the last destination path, as plain text. It is applied only if
            // that folder still exists.
            if (File.Exists(appdata + "\\settings.dat"))
            {
                string fileToLoad = File.ReadAllText(appdata + "\\settings.dat");
                if (Directory.Exists(fileToLoad))
                {
                    DestinationFolderBox.Text = fileToLoad;
                }
            }
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // An empty box leaves the previously saved path in place.
            if (DestinationFolderBox.Text != "")
            {
                File.WriteAllText(appdata + "\\settings.dat", DestinationFolderBox.Text);
            }
        }
        #endregion
    }
}
