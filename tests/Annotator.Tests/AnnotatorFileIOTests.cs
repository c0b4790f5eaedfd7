using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using com.dormetro.annotator;
using iwb;
using Xunit;

namespace Annotator.Tests
{
    public class AnnotatorFileIOTests
    {
        [Fact]
        public void MultiPenBoardFile_IsReadBackFrameByFrame()
        {
            IWBGraphicsList[] frames = { new IWBGraphicsList(), new IWBGraphicsList() };
            GraphicsPath path = new GraphicsPath();
            path.AddLine(10, 10, 50, 40);
            frames[1].AddItem(0, new UndoRedo(new IWBShape(new List<GraphicsPath> { path }, DRAWING_MODE.PEN, new Pen(Color.Red, 4)), UndoRedoAction.DRAW));
            frames[1].bgImage = new Bitmap(8, 8);
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".iwa");
            try
            {
                AnnotatorFileIO.writeMultiPenBoardData(file, frames);
                Dictionary<string, object> data = (Dictionary<string, object>)AnnotatorFileIO.open_IWA_File(file);

                List<UndoRedo>[] lists = (List<UndoRedo>[])data["UndoRedo"];
                Assert.Equal(2, lists.Length);
                Assert.Empty(lists[0]);
                Assert.Single(lists[1]);
                Assert.Equal(Color.Red.ToArgb(), lists[1][0].DrawingShape.DrawingPen.Color.ToArgb());
                Assert.IsType<Bitmap>(((object[])data["bgImage"])[1]);
                Assert.Equal(AnnotatorFileIO.IWA_VERSION_ONLY_MULTIPEN_BOARD, AnnotatorFileIO.Opened_Iwa_version);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void IwaFile_OpensWhileAnotherReaderHoldsIt()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".iwa");
            try
            {
                AnnotatorFileIO.writeMultiPenBoardData(file, new IWBGraphicsList[] { new IWBGraphicsList() });
                // Another program reading the file lets others read it too, but not write it.
                using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Assert.NotNull(AnnotatorFileIO.open_IWA_File(file));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void IwaFileReader_RefusesATypeTheFileFormatDoesNotHold()
        {
            Hashtable table = new Hashtable { { "version", 1d }, { "drawActionSet", new StringBuilder("not a board") } };
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, table);
            stream.Position = 0;

            Assert.Throws<SerializationException>(() => new BinaryFormatter { Binder = new CustomizedBinder() }.Deserialize(stream));
        }
    }
}
