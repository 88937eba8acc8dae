/*
 * Builds a two-slide deck on the shared SlideData instance and saves it by calling the private
 * save handler sfd_FileOk through reflection against a temp file. It then reads the file back with
 * BinaryFormatter as a CSDDocument. Slide 0 holds a plain stroke, a hidden red private stroke and
 * a note stroke, and slide 1 holds a blue bitmap. The checks cover the rendered instructor and
 * default images of each slide, and the first overlay's scribble, which must keep only the plain
 * stroke.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Microsoft.Ink;
using SlideViewer;
using ValroRia;
using Xunit;

public class ExportTests
{
    [Fact]
    public void ExportWritesEverySlideWithItsImagesAndAPublicOverlay()
    {
        using (TestWindow.Open())
        {
            SlideData data = SlideData.instance;
            data.newSlide(1);
            Ink ink = data.getSlide(0).slideInk.ink;
            ink.CreateStroke(new[] { new Point(1000, 1000), new Point(5000, 1000) });
            Stroke priv = ink.CreateStroke(new[] { new Point(2000, 8000), new Point(9000, 8000) });
            priv.ExtendedProperties.Add(MakeMode.privateInk, "PrivateInk");
            priv.DrawingAttributes.Color = Color.Red;
            priv.DrawingAttributes.Width = 300;
            // In Microsoft.Ink a transparency of 255 is fully transparent, so this stroke cannot
            // be seen on screen, yet the instructor image must still draw it red.
            priv.DrawingAttributes.Transparency = 255;
            ink.CreateStroke(new[] { new Point(3000, 12000), new Point(6000, 12000) })
                .ExtendedProperties.Add(Brainstorm.noteInk, "NoteInk");
            Bitmap picture = new Bitmap(40, 30);
            using (Graphics g = Graphics.FromImage(picture))
                g.Clear(Color.Blue);
            // SlideImg is a struct: it is used with no constructor call once img and rect are set.
            SlideImg img;
            img.img = picture;
            img.rect = new Rectangle(100, 100, 40, 30);
            data.getSlide(1).imgList.Add(img);

            string file = Path.GetTempFileName();
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = file;
            // The dialog is only a sender carrying FileName and is never shown; the file is read
            // back from that same path.
            typeof(SlideData).GetMethod("sfd_FileOk", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(data, new object[] { sfd, new CancelEventArgs() });

            CSDDocument doc;
            using (Stream stream = File.OpenRead(file))
                doc = (CSDDocument)new BinaryFormatter().Deserialize(stream);
            File.Delete(file);

            Assert.Equal(2, doc.deck.slides.Count);
            Bitmap instructor = doc.deck.slides[0].images[SlideMode.Instructor];
            Bitmap plain = doc.deck.slides[0].images[SlideMode.Default];
            // Ink units are HIMETRIC, 2540 per inch, so the bitmap's dpi maps the ink point (5000,
            // 8000), in the middle of the private stroke, to a pixel; at 96 dpi that is (188,
            // 302).
            int x = (int)(5000 * instructor.HorizontalResolution / 2540);
            int y = (int)(8000 * instructor.VerticalResolution / 2540);
            // The hidden private stroke shows on the instructor image only.
            Assert.Equal(Color.Red.ToArgb(), instructor.GetPixel(x, y).ToArgb());
            Assert.Equal(Color.White.ToArgb(), plain.GetPixel(x, y).ToArgb());
            // Pixel (110, 110) lies inside the image rectangle at (100, 100), 40 by 30, so both
            // renderings of slide 1 must show its blue.
            Assert.Equal(Color.Blue.ToArgb(), doc.deck.slides[1].images[SlideMode.Default].GetPixel(110, 110).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), doc.deck.slides[1].images[SlideMode.Instructor].GetPixel(110, 110).ToArgb());

            Ink overlay = new Ink();
            // The scribble is held as saved ink data, so it is loaded into a fresh Ink before its
            // strokes can be counted.
            overlay.Load(doc.deck.overlays[0].UserScribble.ink);
            Assert.Equal(1, overlay.Strokes.Count);
            Assert.False(overlay.Strokes[0].ExtendedProperties.DoesPropertyExist(MakeMode.privateInk));
            Assert.False(overlay.Strokes[0].ExtendedProperties.DoesPropertyExist(Brainstorm.noteInk));
        }
    }
}
