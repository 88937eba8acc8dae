using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Microsoft.Ink;

namespace ValroRia
{
    /// <summary>
    /// The start form. It creates the program's classes in the order their constructors need, and
    /// hosts make mode and the brainstorm view in the same place under the menu bar: only one of
    /// the two panels is visible at a time.
    /// </summary>
    class MainWindow : Form
    {
        private static MainWindow instance;
        private MenuStrip menuStrip;
        private Panel makePanel;
        private InkPanel brainstormPanel;
        private Brainstorm brainstorm;
        /// <summary>
        /// Cell size of the brainstorm view as built, before any resize. Note ink is stored
        /// relative to a cell of this size.
        /// </summary>
        private Size noteCellSize;
        private Panel fullScreenControls;
        /// <summary>
        /// The window's place before full screen, given back on leaving it.
        /// </summary>
        private Rectangle normalBounds;

        private ToolStripMenuItem penInkItem, penDeleteItem, penSelectItem, privatePenItem;
        private ToolStripMenuItem[] penWidthItems;
        private ToolStripMenuItem brainstormItem, makeModeItem, privateInkItem, noteInkItem;
        private ToolStripMenuItem gridLinesItem, leftHandedItem, bulletItem, drawingAssistItem;

        /// <summary>
        /// Pen widths offered in the Pen menu, in the units of MakeMode.setPenWidth.
        /// </summary>
        private static readonly int[] penWidths = { 2, 5, 10, 20 };

        public MainWindow()
        {
            instance = this;
            // The window's own handle is made first. The constructors below make the panels'
            // handles, and under Mono a panel made before its window, and hidden when the window
            // is made, is never placed in it.
            this.CreateHandle();
            this.Text = "ValroRia";
            // Wide enough for the 4:3 pane, limited by the height, to leave room beside it for the
            // recycle bin column and the scroll wheel.
            this.ClientSize = new Size(1100, 760);
            this.MinimumSize = new Size(640, 540);

            // The fill panels are added before the menu, so docking gives the menu its strip first
            // and the panels the rest.
            makePanel = new Panel();
            makePanel.Dock = DockStyle.Fill;
            this.Controls.Add(makePanel);
            brainstormPanel = new InkPanel();
            brainstormPanel.Dock = DockStyle.Fill;
            brainstormPanel.BackColor = Color.DimGray;
            brainstormPanel.Paint += new PaintEventHandler(brainstormPanel_Paint);
            this.Controls.Add(brainstormPanel);
            createMenu();
            this.Controls.Add(menuStrip);
            this.MainMenuStrip = menuStrip;

            new SlideData();
            new BPMetric();
            new BPRegionManager();
            new BPRecognizer();
            new MakeMode(makePanel);
            Dock dock = new Dock(makePanel);
            RecycleDock recycleDock = new RecycleDock(makePanel, dock);
            dock.registerRecycleDock(recycleDock);
            brainstorm = new Brainstorm(brainstormPanel);
            brainstormPanel.Visible = false;
            noteCellSize = brainstorm.slides[0].Size;
            // Note ink from the brainstorm view is stored opaque, so make mode starts with it
            // shown.
            MakeMode.getInstance().NoteInkVisible = true;

            createFullScreenControls();
            makePanel.Resize += new EventHandler(makePanel_Resize);
            brainstormPanel.Resize += new EventHandler(brainstormPanel_Resize);
        }

        public static MainWindow getInstance()
        {
            return instance;
        }

        #region menu
        private void createMenu()
        {
            menuStrip = new MenuStrip();

            ToolStripMenuItem file = addMenu("&File", null);
            addItem(file, "&New slide", new EventHandler(newSlideItem_Click));
            addItem(file, "&Insert image...", new EventHandler(insertImageItem_Click));
            file.DropDownItems.Add(new ToolStripSeparator());
            addItem(file, "&Open...", new EventHandler(openItem_Click));
            addItem(file, "&Save...", new EventHandler(saveItem_Click));
            addItem(file, "&Export...", new EventHandler(exportItem_Click));
            file.DropDownItems.Add(new ToolStripSeparator());
            addItem(file, "Empty &recycle bin", new EventHandler(emptyRecycleBinItem_Click));
            addItem(file, "E&xit", new EventHandler(exitItem_Click));

            ToolStripMenuItem edit = addMenu("&Edit", null);
            addItem(edit, "Cu&t", new EventHandler(cutItem_Click));
            addItem(edit, "&Copy", new EventHandler(copyItem_Click));
            addItem(edit, "&Paste", new EventHandler(pasteItem_Click));
            addItem(edit, "&Delete", new EventHandler(deleteItem_Click));

            ToolStripMenuItem pen = addMenu("&Pen", new EventHandler(penMenu_DropDownOpening));
            penInkItem = addItem(pen, "&Ink", new EventHandler(penModeItem_Click));
            penDeleteItem = addItem(pen, "&Delete", new EventHandler(penModeItem_Click));
            penSelectItem = addItem(pen, "&Select", new EventHandler(penModeItem_Click));
            pen.DropDownItems.Add(new ToolStripSeparator());
            addItem(pen, "&Colour...", new EventHandler(penColorItem_Click));
            ToolStripMenuItem width = addItem(pen, "&Width", null);
            penWidthItems = new ToolStripMenuItem[penWidths.Length];
            for (int i = 0; i < penWidths.Length; i++)
            {
                penWidthItems[i] = addItem(width, penWidths[i].ToString(), new EventHandler(penWidthItem_Click));
                penWidthItems[i].Tag = penWidths[i];
            }
            privatePenItem = addItem(pen, "&Private pen", new EventHandler(privatePenItem_Click));
            addItem(pen, "&Note ink colour...", new EventHandler(noteInkColorItem_Click));

            ToolStripMenuItem view = addMenu("&View", new EventHandler(viewMenu_DropDownOpening));
            brainstormItem = addItem(view, "&Brainstorm", new EventHandler(brainstormItem_Click));
            makeModeItem = addItem(view, "&Make mode", new EventHandler(makeModeItem_Click));
            view.DropDownItems.Add(new ToolStripSeparator());
            privateInkItem = addItem(view, "Show &private ink", new EventHandler(privateInkItem_Click));
            noteInkItem = addItem(view, "Show &note ink", new EventHandler(noteInkItem_Click));
            gridLinesItem = addItem(view, "&Grid lines", new EventHandler(gridLinesItem_Click));
            view.DropDownItems.Add(new ToolStripSeparator());
            addItem(view, "&Full screen", new EventHandler(fullScreenItem_Click));
            leftHandedItem = addItem(view, "&Left-handed", new EventHandler(leftHandedItem_Click));

            ToolStripMenuItem tools = addMenu("&Tools", new EventHandler(toolsMenu_DropDownOpening));
            bulletItem = addItem(tools, "&Bullet detection", new EventHandler(bulletItem_Click));
            drawingAssistItem = addItem(tools, "&Drawing assist", new EventHandler(drawingAssistItem_Click));
            addItem(tools, "Check &templates", new EventHandler(checkTemplatesItem_Click));
        }

        private ToolStripMenuItem addMenu(string text, EventHandler opening)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(text);
            if (opening != null)
                menu.DropDownOpening += opening;
            menuStrip.Items.Add(menu);
            return menu;
        }

        private ToolStripMenuItem addItem(ToolStripMenuItem menu, string text, EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            if (click != null)
                item.Click += click;
            menu.DropDownItems.Add(item);
            return item;
        }

        /// <summary>
        /// The check marks are read from the state each time a menu opens, so they also follow
        /// changes made elsewhere.
        /// </summary>
        private void penMenu_DropDownOpening(object sender, EventArgs e)
        {
            InkOverlayEditingMode mode = brainstormPanel.Visible
                ? brainstorm.InkOverlay.EditingMode : MakeMode.getInstance().Canvas.EditingMode;
            penInkItem.Checked = mode == InkOverlayEditingMode.Ink;
            penDeleteItem.Checked = mode == InkOverlayEditingMode.Delete;
            penSelectItem.Checked = mode == InkOverlayEditingMode.Select;
            foreach (ToolStripMenuItem item in penWidthItems)
                item.Checked = MakeMode.getInstance().getPenWidth() == (int)item.Tag * 5;
            privatePenItem.Checked = MakeMode.getInstance().UsePrivateInk;
        }

        private void viewMenu_DropDownOpening(object sender, EventArgs e)
        {
            brainstormItem.Checked = brainstormPanel.Visible;
            makeModeItem.Checked = !brainstormPanel.Visible;
            privateInkItem.Checked = MakeMode.getInstance().PrivateInkVisible;
            noteInkItem.Checked = MakeMode.getInstance().NoteInkVisible;
        }

        private void toolsMenu_DropDownOpening(object sender, EventArgs e)
        {
            bulletItem.Checked = MakeMode.getInstance().bpDetection;
            drawingAssistItem.Checked = MakeMode.getInstance().drawingAssist;
        }

        private void newSlideItem_Click(object sender, EventArgs e)
        {
            ValroRia.Dock.getInstance().newSlideAtEnd(true);
            if (brainstormPanel.Visible)
                updateBrainstorm();
        }

        private void insertImageItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Images|*.png;*.jpg;*.jpeg;*.gif;*.bmp|All files|*.*";
            if (ofd.ShowDialog(this) == DialogResult.OK)
                insertImage(ofd.FileName);
        }

        private void openItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "ValroRia documents (*.swd)|*.swd";
            if (ofd.ShowDialog(this) == DialogResult.OK)
                openDocument(ofd.FileName);
        }

        private void saveItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "ValroRia documents (*.swd)|*.swd";
            sfd.DefaultExt = "swd";
            if (sfd.ShowDialog(this) == DialogResult.OK)
                saveDocument(sfd.FileName);
        }

        private void exportItem_Click(object sender, EventArgs e)
        {
            SlideData.instance.SaveAs();
        }

        private void emptyRecycleBinItem_Click(object sender, EventArgs e)
        {
            SlideData.instance.emptyRecycler();
            RecycleDock.getInstance().reloadSlides();
        }

        private void exitItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void cutItem_Click(object sender, EventArgs e)
        {
            MakeMode.getInstance().cutSelection();
            refreshMakeMode();
        }

        private void copyItem_Click(object sender, EventArgs e)
        {
            MakeMode.getInstance().copySelection();
        }

        private void pasteItem_Click(object sender, EventArgs e)
        {
            MakeMode.getInstance().pasteSelection();
            refreshMakeMode();
        }

        private void deleteItem_Click(object sender, EventArgs e)
        {
            MakeMode.getInstance().deleteSelection();
            refreshMakeMode();
        }

        /// <summary>
        /// Ink, Delete and Select are MakeMode's modes 0, 1 and 2; the brainstorm view takes the
        /// overlay's modes.
        /// </summary>
        private void penModeItem_Click(object sender, EventArgs e)
        {
            int index = (sender == penInkItem) ? 0 : (sender == penDeleteItem) ? 1 : 2;
            if (brainstormPanel.Visible)
            {
                InkOverlayEditingMode[] modes = { InkOverlayEditingMode.Ink,
                    InkOverlayEditingMode.Delete, InkOverlayEditingMode.Select };
                brainstorm.changePenMode(modes[index]);
            }
            else
            {
                MakeMode.getInstance().changePenMode(index);
                refreshMakeMode();
            }
        }

        private void penColorItem_Click(object sender, EventArgs e)
        {
            ColorDialog cd = new ColorDialog();
            if (cd.ShowDialog(this) == DialogResult.OK)
                MakeMode.getInstance().setPenColor(cd.Color);
        }

        private void penWidthItem_Click(object sender, EventArgs e)
        {
            MakeMode.getInstance().setPenWidth((int)((ToolStripMenuItem)sender).Tag);
        }

        private void privatePenItem_Click(object sender, EventArgs e)
        {
            MakeMode.getInstance().toggleUsePrivateInk();
            refreshMakeMode();
        }

        private void noteInkColorItem_Click(object sender, EventArgs e)
        {
            ColorDialog cd = new ColorDialog();
            if (cd.ShowDialog(this) != DialogResult.OK)
                return;
            brainstorm.colorNoteInk(cd.Color);
            MakeMode.getInstance().loadSlide(MakeMode.getInstance().CurrentSlide);
            refreshMakeMode();
            updateBrainstorm();
        }

        private void brainstormItem_Click(object sender, EventArgs e)
        {
            toBrainstorm();
        }

        private void makeModeItem_Click(object sender, EventArgs e)
        {
            toMakeModeSlide(MakeMode.getInstance().CurrentSlide);
        }

        private void privateInkItem_Click(object sender, EventArgs e)
        {
            MakeMode.getInstance().togglePrivateInkVisible();
            refreshMakeMode();
        }

        private void noteInkItem_Click(object sender, EventArgs e)
        {
            MakeMode.getInstance().toggleNoteInkVisible();
            refreshMakeMode();
        }

        /// <summary>
        /// MakeMode keeps no readable state for grid lines or the hand, so these two items keep
        /// their own check mark.
        /// </summary>
        private void gridLinesItem_Click(object sender, EventArgs e)
        {
            gridLinesItem.Checked = !gridLinesItem.Checked;
            MakeMode.getInstance().toggleGridLines();
        }

        private void leftHandedItem_Click(object sender, EventArgs e)
        {
            leftHandedItem.Checked = !leftHandedItem.Checked;
            MakeMode.getInstance().leftHandedMode(leftHandedItem.Checked);
            MakeMode.getInstance().resizeWindow(makePanel);
        }

        private void fullScreenItem_Click(object sender, EventArgs e)
        {
            fullScreen();
        }

        private void bulletItem_Click(object sender, EventArgs e)
        {
            MakeMode.getInstance().bpDetection = !MakeMode.getInstance().bpDetection;
        }

        private void drawingAssistItem_Click(object sender, EventArgs e)
        {
            MakeMode.getInstance().drawingAssist = !MakeMode.getInstance().drawingAssist;
        }

        private void checkTemplatesItem_Click(object sender, EventArgs e)
        {
            // The templates are read from the brainstorm view's ink, so it is brought up to date
            // with the slides first.
            updateBrainstorm();
            brainstorm.checkTemplates();
        }
        #endregion

        #region documents
        /// <summary>
        /// Writes the whole SlideData, with slides, recycle bin, images, regions and ink, as a .swd
        /// document, then the pane size that the regions were measured in.
        /// </summary>
        public void saveDocument(string fileName)
        {
            using (Stream stream = File.Create(fileName))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, SlideData.instance);
                formatter.Serialize(stream, MakeMode.getInstance().getSize());
            }
        }

        /// <summary>
        /// Replaces SlideData with the document's, then rebuilds the dock, the bin, the pane and
        /// the brainstorm view from it.
        /// </summary>
        public void openDocument(string fileName)
        {
            Stream stream = File.OpenRead(fileName);
            BinaryFormatter formatter = new BinaryFormatter();
            SlideData.instance = (SlideData)formatter.Deserialize(stream);
            Size savedPane = (Size)formatter.Deserialize(stream);
            stream.Close();
            // The regions follow the pane from its size at saving to its size now, as on a resize.
            Size pane = MakeMode.getInstance().getSize();
            BPRegionManager.getInstance().scaleAllRegions((double)pane.Width / savedPane.Width, (double)pane.Height / savedPane.Height);

            ValroRia.Dock.getInstance().reloadSlides();
            RecycleDock.getInstance().reloadSlides();
            MakeMode.getInstance().loadSlide(0);
            brainstorm.setSlideOffset(0);
            updateBrainstorm();
            refreshMakeMode();
        }

        /// <summary>
        /// The image keeps its own size in the 800 by 600 reference pane and is centred in it, or
        /// put at the top-left corner when larger.
        /// </summary>
        public void insertImage(string fileName)
        {
            SlideImg slideImg = new SlideImg();
            slideImg.img = new Bitmap(fileName);
            slideImg.rect = new Rectangle(Math.Max(0, (800 - slideImg.img.Width) / 2),
                Math.Max(0, (600 - slideImg.img.Height) / 2), slideImg.img.Width, slideImg.img.Height);
            SlideData.instance.getSlide(MakeMode.getInstance().CurrentSlide).imgList.Add(slideImg);
            refreshMakeMode();
        }
        #endregion

        #region views
        public void toBrainstorm()
        {
            updateBrainstorm();
            makePanel.Visible = false;
            brainstormPanel.Visible = true;
            // The window may have been resized while the view was hidden.
            brainstorm.resizePanels(brainstormPanel);
        }

        public void toMakeModeSlide(int index)
        {
            toMakeModeSlide(index, false);
        }

        /// <summary>
        /// The brainstorm view may have added, moved or deleted slides, so the dock and the bin
        /// are rebuilt from SlideData before the slide is loaded.
        /// </summary>
        public void toMakeModeSlide(int index, bool showRecycleBin)
        {
            brainstormPanel.Visible = false;
            makePanel.Visible = true;
            // The pane takes its present size before templates are scaled to it.
            fitMakeMode();

            if (brainstorm.regionChecking)
            {
                applyTemplates();
                brainstorm.regionChecking = false;
            }

            ValroRia.Dock.getInstance().reloadSlides();
            RecycleDock.getInstance().reloadSlides();
            if (showRecycleBin)
                RecycleDock.getInstance().setVisible(true);
            MakeMode.getInstance().loadSlide(index);
            ValroRia.Dock.getInstance().setlabelcolors(ValroRia.Dock.getInstance().getLabelOfIndex(index));
            ValroRia.Dock.getInstance().shifttovisible(index);
            refreshMakeMode();
        }

        /// <summary>
        /// Titles were found in the stored note ink, relative to a cell of the unresized view, and
        /// become ordinary ink of the 800 by 600 reference. Bullets were found in the view's ink,
        /// relative to a cell of its present size, and start regions in the pane's ink units; each
        /// slide is loaded first, because a region that joins a list moves that slide's ink.
        /// </summary>
        private void applyTemplates()
        {
            foreach (Brainstorm.title t in brainstorm.detectedTitles)
            {
                Ink slideInk = SlideData.instance.getSlide(t.slideNum).slideInk.ink;
                foreach (Stroke s in t.contained.Strokes)
                {
                    Stroke titleStroke = slideInk.CreateStroke(s.GetPoints());
                    titleStroke.Scale(800f / noteCellSize.Width, 600f / noteCellSize.Height);
                }
            }

            Size pane = MakeMode.getInstance().getSize();
            float scaleX = (float)pane.Width / (float)brainstorm.slides[0].Width;
            float scaleY = (float)pane.Height / (float)brainstorm.slides[0].Height;
            foreach (Brainstorm.bullet b in brainstorm.detectedBullets)
            {
                MakeMode.getInstance().loadSlide(b.slideNum);
                foreach (Stroke s in b.bullets.Strokes)
                {
                    Rectangle box = s.GetBoundingBox();
                    Rectangle bounds = new Rectangle((int)(box.X * scaleX), (int)(box.Y * scaleY),
                        (int)(box.Width * scaleX), (int)(box.Height * scaleY));
                    // Writing starts right of the bullet.
                    BPRegionManager.getInstance().newBulletRegion(bounds, bounds.Right, b.slideNum);
                }
            }
        }

        /// <summary>
        /// Fits the pane and the dock to the make panel's present size.
        /// </summary>
        private void fitMakeMode()
        {
            MakeMode.getInstance().resizeWindow(makePanel);
            ValroRia.Dock.getInstance().resizeWindow(makePanel);
        }

        private void updateBrainstorm()
        {
            brainstorm.updateActiveSlides();
            brainstorm.updateView();
        }

        /// <summary>
        /// Repaints the pane, the thumbnails and the rest of make mode.
        /// </summary>
        private void refreshMakeMode()
        {
            makePanel.Invalidate(true);
        }

        /// <summary>
        /// Cells are white when they hold a slide and grey when not; the side bar carries the
        /// scroll arrows and the trash can, and the note ink is drawn last.
        /// </summary>
        private void brainstormPanel_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            for (int i = 0; i < brainstorm.slides.Length; i++)
            {
                g.FillRectangle(brainstorm.activeSlides[i] ? Brushes.White : Brushes.LightGray, brainstorm.slides[i]);
                g.DrawRectangle(Pens.Black, brainstorm.slides[i]);
            }

            // The side bar runs the panel's full height, which can have grown since it was made.
            Rectangle sideBar = brainstorm.tbSideBar;
            sideBar.Height = brainstormPanel.Height;
            g.FillRectangle(new SolidBrush(Color.FromArgb(162, 162, 162)), sideBar);
            drawCentred(g, Resource1.ArrowU, brainstorm.tbScrollUp);
            drawCentred(g, Resource1.ArrowD, brainstorm.tbScrollDown);
            drawCentred(g, Resource1.Trash, brainstorm.tbTrashCan);

            brainstorm.InkOverlay.Renderer.Draw(g, brainstorm.InkOverlay.Ink.Strokes);
        }

        private static void drawCentred(Graphics g, Image img, Rectangle r)
        {
            g.DrawImage(img, r.X + (r.Width - img.Width) / 2, r.Y + (r.Height - img.Height) / 2,
                img.Width, img.Height);
        }

        private void makePanel_Resize(object sender, EventArgs e)
        {
            // Full screen sizes the pane itself, and a minimised window has no room to fit.
            if (MakeMode.getInstance().FullScreenMode || this.WindowState == FormWindowState.Minimized)
                return;
            fitMakeMode();
        }

        private void brainstormPanel_Resize(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Minimized)
                return;
            brainstorm.resizePanels(brainstormPanel);
        }
        #endregion

        #region full screen
        private void createFullScreenControls()
        {
            fullScreenControls = new Panel();
            fullScreenControls.Size = new Size(3 * 90 + 4 * 6, 36);
            fullScreenControls.BackColor = Color.FromArgb(162, 162, 162);
            fullScreenControls.Visible = false;
            string[] texts = { "Previous", "Next", "Exit" };
            EventHandler[] clicks = { new EventHandler(previousButton_Click),
                new EventHandler(nextButton_Click), new EventHandler(exitFullScreenButton_Click) };
            for (int i = 0; i < texts.Length; i++)
            {
                Button button = new Button();
                button.Text = texts[i];
                button.Bounds = new Rectangle(6 + i * 96, 5, 90, 26);
                button.BackColor = SystemColors.Control;
                button.Click += clicks[i];
                fullScreenControls.Controls.Add(button);
            }
            makePanel.Controls.Add(fullScreenControls);
        }

        /// <summary>
        /// The window becomes borderless and maximised without its menu, and MakeMode's pane
        /// covers the screen from slide 0.
        /// </summary>
        public void fullScreen()
        {
            if (brainstormPanel.Visible)
                toMakeModeSlide(0);
            // Full screen mode is on before the window changes size, so the make panel is not
            // fitted to the screen.
            MakeMode.getInstance().fullScreenOn();
            menuStrip.Visible = false;
            this.FormBorderStyle = FormBorderStyle.None;
            // The bounds are set as well, for a window that no window manager maximises.
            normalBounds = this.Bounds;
            this.Bounds = Screen.PrimaryScreen.Bounds;
            this.WindowState = FormWindowState.Maximized;
            ValroRia.Dock.getInstance().setlabelcolors(ValroRia.Dock.getInstance().getLabelOfIndex(0));
        }

        /// <summary>
        /// MakeMode shows the bar while the pointer is near the bottom of the screen, so it sits
        /// there, centred.
        /// </summary>
        public void toggleFullScreenControls(bool visible)
        {
            if (visible)
            {
                Rectangle screen = Screen.PrimaryScreen.Bounds;
                fullScreenControls.Location = new Point((screen.Width - fullScreenControls.Width) / 2,
                    screen.Height - fullScreenControls.Height);
                fullScreenControls.BringToFront();
            }
            fullScreenControls.Visible = visible;
        }

        private void previousButton_Click(object sender, EventArgs e)
        {
            showNeighbourSlide(-1);
        }

        private void nextButton_Click(object sender, EventArgs e)
        {
            showNeighbourSlide(1);
        }

        private void showNeighbourSlide(int step)
        {
            int index = MakeMode.getInstance().CurrentSlide + step;
            if (index < 0 || index >= SlideData.instance.getSlideCount())
                return;
            MakeMode.getInstance().loadSlide(index);
            ValroRia.Dock.getInstance().setlabelcolors(ValroRia.Dock.getInstance().getLabelOfIndex(index));
            refreshMakeMode();
        }

        private void exitFullScreenButton_Click(object sender, EventArgs e)
        {
            toggleFullScreenControls(false);
            this.WindowState = FormWindowState.Normal;
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.Bounds = normalBounds;
            menuStrip.Visible = true;
            // Off only once the window has its old place, so the panel is fitted once, below.
            MakeMode.getInstance().FullScreenMode = false;
            // The pane was raised over the dock for full screen and goes back behind it.
            MakeMode.getInstance().SendToBack();
            fitMakeMode();
            refreshMakeMode();
        }
        #endregion
    }
}
