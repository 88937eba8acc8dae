/*
 * Holds the presentation's slides and a recycle bin of deleted ones, reachable through a static
 * instance that the constructor sets. Deleted slides are parked at the front of the bin, and
 * restored ones go to the end of the slide list. SaveAs suggests a file name and shows a save
 * dialog. Once a name is accepted, sfd_FileOk renders each slide into two 800x600 bitmaps and
 * copies its remaining ink into an overlay. It then builds a PresentationDeck wrapped in a
 * CSDDocument and writes it with BinaryFormatter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using SlideViewer;

namespace ValroRia
{
    [Serializable]
    public sealed class SlideData
    {

        public IList<Slide> slides;
        /// <summary>
        /// Deleted slides, newest first; unRecycle moves one back to the end of slides.
        /// </summary>
        public IList<Slide> recycler;

        /// <summary>
        /// Overwritten by every constructor call; other classes reach the slides through it.
        /// </summary>
        public static SlideData instance;

        public SlideData()
        {
            instance = this;
            slides = new List<Slide>();
            recycler = new List<Slide>();

        }

        /// <summary>
        /// The suggested name is year-month-day with the csd extension. When slide 0 has ink, the
        /// name is prefixed with the first space-separated word of the string its strokes give. Any
        /// exception while building it, such as an empty slide list making slides[-1] throw, falls
        /// back to the plain date with a swd extension.
        /// </summary>
        public void SaveAs()
        {
            FileDialog sfd = new SaveFileDialog();
            sfd.FileOk += new CancelEventHandler(sfd_FileOk);
            sfd.DefaultExt = "csd";
            //suggest file name
            try
            {
                string name = DateTime.Now.Year + "-" + DateTime.Now.Month + "-"
                    + DateTime.Now.Day + ".csd";

                //add the first thing typed to title name
                string firstTyped = null;
                if (instance.getSlide(0).slideInk.ink.Strokes.Count > 0)
                {
                    firstTyped = instance.getSlide(0).slideInk.ink.Strokes.ToString();
                }
                if (firstTyped != null)
                {
                    String[] ss = firstTyped.Split(' ');
                    if (ss.Length > 0)
                    {
                        name = (ss[0] + "-" + name);
                    }
                }

                sfd.FileName = name;
                sfd.ShowDialog();
            }
            catch (Exception)
            {
                // if no ink, just save
                sfd.FileName = DateTime.Now.Year + "-" + DateTime.Now.Month + "-"
                    + DateTime.Now.Day + ".swd";
                sfd.ShowDialog();
            }
            
        }

        private void sfd_FileOk(object sender, CancelEventArgs e)
        {
            //convert SlideData to CUSP format
            CSDDocument doc;
            PresentationDeck deck = new PresentationDeck(((SaveFileDialog)sender).FileName, "./");
            LxpDocument info = new LxpDocument("", "", deck.DeckGuid.ToString(),
                "ValroRiaDeck", 1, deck);
            doc = new CSDDocument(info);
            for (int i = 0; i < slides.Count; i++)
            {
                SlideOverlay overlay = new SlideOverlay();
                SlideViewer.Slide slide = new SlideViewer.Slide();

                //strip slide of any temporary ink
                Microsoft.Ink.Ink privateInk = slides[i].slideInk.ink.Clone();
                foreach (Microsoft.Ink.Stroke s in privateInk.Strokes)
                {
                    if (!s.ExtendedProperties.DoesPropertyExist(MakeMode.privateInk))
                    {
                        privateInk.DeleteStroke(s);
                    }
                    else
                    {
                        s.DrawingAttributes.Transparency = 0;
                        s.DrawingAttributes.AntiAliased = false;
                    }
                }
                // Instructor bitmap: a white background, the slide images at their own size from
                // each rect's top-left, then the private ink.
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(800, 600);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);

                System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
                g.FillRectangle(brush, new System.Drawing.Rectangle(0, 0, 800, 600));
                g.DrawImage(bmp, 0, 0);

                for (int j = 0; j < slides[i].imgList.Count; j++)
                {
                    SlideImg img = slides[i].imgList[j];
                    g.DrawImage(img.img,
                        new System.Drawing.Point(img.rect.Left, img.rect.Top));
                }

                Microsoft.Ink.Renderer inkRenderer = new Microsoft.Ink.Renderer();
                inkRenderer.Draw(g, privateInk.Strokes);
                g.DrawImage(bmp, 0, 0);

                //special case for instructor edition --
                //draws everything that default version draws,
                //plus private ink
                slide.SetImage(SlideMode.Instructor, bmp);

                // Default bitmap: a white background with the images stretched into their rects
                // and no ink.
                System.Drawing.Bitmap bmp2 = new System.Drawing.Bitmap(800, 600);
                System.Drawing.Graphics g2 = System.Drawing.Graphics.FromImage(bmp2);

                g2.FillRectangle(brush, new System.Drawing.Rectangle(0, 0, 800, 600));
                g2.DrawImage(bmp2, 0, 0);
                for (int j = 0; j < slides[i].imgList.Count; j++)
                {
                    SlideImg img = slides[i].imgList[j];
                    g2.DrawImage(img.img, img.rect);
                }
                    slide.SetImage(SlideMode.Default, bmp2);
                // The bitmaps stay with the slide; what drew them is released.
                g.Dispose();
                g2.Dispose();
                brush.Dispose();

                //draw strokes - convert coordinates

                Microsoft.Ink.Ink strokes = slides[i].slideInk.ink.Clone();

                System.Drawing.Size inkSize = MakeMode.getInstance().getSize();
                strokes.Strokes.Scale(0.625f, 0.8333333f);

                //remove private ink
                foreach (Microsoft.Ink.Stroke s in strokes.Strokes)
                {
                    // Note and private strokes are dropped and the rest made opaque, after scaling
                    // by the fixed factors above, so the overlay carries only the remaining ink.
                    if (s.ExtendedProperties.DoesPropertyExist(Brainstorm.noteInk)
                        || s.ExtendedProperties.DoesPropertyExist(MakeMode.privateInk))
                    {
                        strokes.DeleteStroke(s);
                    }
                    else
                    {
                        s.DrawingAttributes.Transparency = 0;
                    }
                }
                overlay.UserScribble = new InkScribble(strokes);
                deck.SetSlide(i, slide);
                deck.SetOverlay(i, overlay);
            }

            //set the deck info
            doc.SetInfo(deck);

            //write to file
            Stream stream = File.Create(((SaveFileDialog)sender).FileName);
            // The stream is closed in finally, so a failed serialization still releases the file,
            // though a partly written file may remain.
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, doc);
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Indexes past the end are clamped to the last slide; negative ones are not, and an empty
        /// list throws.
        /// </summary>
        public Slide getSlide(int index)
        {
            //makes sure index is valid
            index = (index > slides.Count - 1) ? slides.Count - 1 : index;
            return slides[index];
        }

        /// <summary>
        /// Appends blank slides numbered from the current count up to index; an index below the
        /// count adds nothing.
        /// </summary>
        public void newSlide(int index)
        {
            //makes slide at index (adds new ones if necessary)
            for (int i = slides.Count; i <= index; i++)
            {
                Slide newSlide = new Slide(i);
                slides.Insert(i, newSlide);
            }
        }

        public int getSlideCount()
        {
            return slides.Count;
        }

        public void deleteSlide(int index)
        {
            recycler.Insert(0, slides[index]);
            slides.RemoveAt(index);
        }

        public void moveSlide(int from, int to)
        {
            moveSlide(from, to, slides);
        }

        /// <summary>
        /// Removes and then inserts at to, so to is the final position in the shortened list:
        /// moving from 1 to 3 in A,B,C,D,E gives A,C,D,B,E.
        /// </summary>
        private static void moveSlide(int from, int to, IList<Slide> yourSlides)
        {
            if (from == to)
            {
                return;
            }

            int dest = to;

            Slide slide = yourSlides[from];

            //Remove selected slide from its location
            yourSlides.RemoveAt(from);

            //Insert back into Manager
            yourSlides.Insert(dest, slide);
        }

        public void emptyRecycler()
        {
            recycler.Clear();
        }

        /// <summary>
        /// Takes the slide out of the recycler, appends it to the end of slides and returns it; its
        /// old position is not restored.
        /// </summary>
        public Slide unRecycle(int index)
        {
            Slide newSlide = recycler[index];
            slides.Add(recycler[index]);
            recycler.RemoveAt(index);
            return newSlide;
        }

        public void moveRecycledSlide(int from, int to)
        {
            moveSlide(from, to, recycler);
        }
    }
}
