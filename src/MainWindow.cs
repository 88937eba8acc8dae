using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValroRia
{
    class MainWindow : Form
    {
        private static MainWindow instance;
        private Panel makePanel;
        private InkPanel brainstormPanel;
        private Brainstorm brainstorm;

        public MainWindow()
        {
            instance = this;
            this.Text = "ValroRia";
            this.ClientSize = new Size(1024, 740);

            makePanel = new Panel();
            makePanel.Dock = DockStyle.Fill;
            this.Controls.Add(makePanel);
            brainstormPanel = new InkPanel();
            brainstormPanel.Dock = DockStyle.Fill;
            brainstormPanel.Visible = false;
            this.Controls.Add(brainstormPanel);

            new SlideData();
            new BPMetric();
            new BPRegionManager();
            new BPRecognizer();
            new MakeMode(makePanel);
            Dock dock = new Dock(makePanel);
            RecycleDock recycleDock = new RecycleDock(makePanel, dock);
            dock.registerRecycleDock(recycleDock);
            brainstorm = new Brainstorm(brainstormPanel);
        }

        public static MainWindow getInstance()
        {
            return instance;
        }

        public void toMakeModeSlide(int index)
        {
            toMakeModeSlide(index, false);
        }

        public void toMakeModeSlide(int index, bool showRecycleBin)
        {
        }

        public void toggleFullScreenControls(bool visible)
        {
        }
    }
}
