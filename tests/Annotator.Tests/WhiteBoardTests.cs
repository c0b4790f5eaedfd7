/*
 * Tests for the WhiteBoard drawing engine. Each test builds a board with Board(), then drives it
 * with synthetic left-button mouse events, menu calls and page calls, and reads the Bitmap that
 * the board last handed out through its setFinalLayer callback. The fields page and undoEnabled
 * are shared state that the board's callbacks overwrite, so each assertion sees the result of the
 * most recent call that published. Other tests check JPEG, PDF and IWA export, settings
 * persistence, label and background page lists, and object cloning directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using com.dormetro.annotator;
using iwb;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Annotator.Tests
{
    // Drives iwb.WhiteBoard the way DrawingAppMainWindow does: the same constructor, callbacks,
    // mouse feed, menu calls and page calls; `page` is what SetFinalLayerInWPF would show.
    public class WhiteBoardTests : IDisposable
    {
        /// <summary>
        /// 400×300 is the board rectangle and the size of the first blank bitmap. The enlarged
        /// tests use 2W×2H (800×600), so a stroke out to x=750 still lands on the page.
        /// </summary>
        const int W = 400, H = 300;
        readonly WhiteBoard wb;
        /// <summary>
        /// Holds the bitmap last passed to setFinalLayer, and getMyImage copies it back into the
        /// board. Inked and GetPixel read this field, so some tests assign it directly when they
        /// swap in a larger bitmap.
        /// </summary>
        Bitmap page;
        /// <summary>
        /// Only the undo flag is kept; the redo flag from the callback is dropped.
        /// </summary>
        bool undoEnabled;

        public WhiteBoardTests()
        {
            // xUnit creates a new instance of the class for every test, so each test starts with
            // its own fresh board.
            wb = Board();
        }

        WhiteBoard Board()
        {
            WhiteBoard b = new WhiteBoard(new Rectangle(0, 0, W, H));
            // scaleFactor is static, so this assignment applies to every board, including the
            // second board in the IWA test. The asserts compare mouse coordinates directly with
            // page pixel coordinates, which depends on this scale of 1.
            WhiteBoard.scaleFactor = 1;
            // The callbacks are wired before the image is seeded and the modes are set, so any
            // callback those calls fire already has a field to write to.
            b.setFinalLayer = bmp => page = bmp;
            b.getMyImage = () => b.copyToMyImage(page);
            b.setUndoRedo_isEnable = (undo, redo) => undoEnabled = undo;
            // A new Bitmap starts fully transparent, which is why Inked can treat any nonzero
            // alpha as ink.
            b.copyToMyImage(new Bitmap(W, H));
            b.MenuSetBkgndMode(BACKGROUND_MODE.WHITEBOARD);
            b.MenuSetBrushMode(BRUSH_MODE.COLOR1);
            return b;
        }

        public void Dispose() => wb.Dispose();

        /// <summary>
        /// Left button, zero clicks, zero wheel delta. Only the position varies between events.
        /// </summary>
        static MouseEventArgs At(int x, int y) => new MouseEventArgs(MouseButtons.Left, 0, x, y, 0);

        /// <summary>
        /// Sends a press at the start point, then 20 evenly spaced moves using integer division,
        /// then a release. For example, from (50,150) to (350,150) the first move lands at
        /// x=50+300*1/20=65 and the 20th at 350, the same point as the release. Returns the shape
        /// from MouseUp, which can be null (see APressThatDrawsNothingKeepsUndoAndRedo).
        /// </summary>
        IWBShape Stroke(int x0, int y0, int x1, int y1)
        {
            wb.WhiteBoard_MouseDown(this, At(x0, y0));
            for (int i = 1; i <= 20; i++)
                wb.WhiteBoard_MouseMove(this, At(x0 + (x1 - x0) * i / 20, y0 + (y1 - y0) * i / 20));
            return wb.WhiteBoard_MouseUp(this, At(x1, y1));
        }

        /// <summary>
        /// Any alpha above zero counts as ink, including translucent ink.
        /// </summary>
        bool Inked(int x, int y) => page.GetPixel(x, y).A != 0;

        [Fact]
        public void PenStrokeIsOnTheReplayedPage()
        {
            IWBShape stroke = Stroke(50, 150, 350, 150);
            Assert.Equal(DRAWING_MODE.PEN, stroke.DrawingMode);
            Assert.True(undoEnabled);

            // Selecting page 0 while it is already current makes the board publish the page again.
            // The asserts after this call therefore check the replayed page, not the live drawing.
            wb.setWhiteboardUsing(0);
            // A pixel on the line must match the brush colour exactly. The pixel 50 px above the
            // line must stay empty.
            Assert.Equal(wb.currentBrushColor.ToArgb(), page.GetPixel(200, 150).ToArgb());
            Assert.False(Inked(200, 100));
        }

        [Fact]
        public void EraserClearsPartOfTheStroke()
        {
            Stroke(50, 150, 350, 150);
            wb.setWhiteboardUsing(0);
            wb.MenuSetBrushMode(BRUSH_MODE.ERASE);
            // A vertical eraser drag crosses the horizontal stroke at x=200 only. x=100 is outside
            // it.
            Stroke(200, 100, 200, 200);
            Assert.False(Inked(200, 150));
            Assert.True(Inked(100, 150));

            // The same two checks are repeated after the replay, so the erase must survive the
            // redraw from history.
            wb.setWhiteboardUsing(0);
            Assert.False(Inked(200, 150));
            Assert.True(Inked(100, 150));
        }

        [Fact]
        public void RedrawnStrokesKeepTheirEndsAndDots()
        {
            Stroke(100, 150, 300, 150);
            // A 4-px stroke. Its midpoint at x=102 must still be inked after the redraw.
            Stroke(100, 100, 104, 100);
            // A press and release with no move in between leaves a dot at (50,50).
            wb.WhiteBoard_MouseDown(this, At(50, 50));
            wb.WhiteBoard_MouseUp(this, At(50, 50));
            wb.MenuSetBrushMode(BRUSH_MODE.ERASE);
            // An eraser click in the middle of the first stroke makes the board redraw. Both ends
            // of the long stroke, the short stroke and the dot must survive it.
            wb.WhiteBoard_MouseDown(this, At(200, 150));
            wb.WhiteBoard_MouseUp(this, At(200, 150));

            wb.setWhiteboardUsing(0);
            Assert.True(Inked(300, 150) && Inked(102, 100) && Inked(50, 50));
            Assert.False(Inked(200, 150));
        }

        [Fact]
        public void UndoAndRedoTheLastStroke()
        {
            Stroke(50, 100, 350, 100);
            Stroke(50, 200, 350, 200);
            wb.setWhiteboardUsing(0);

            // The return values are asserted as observed: true when undoing leaves one stroke, and
            // false when redoing the only undone step, even though the stroke comes back.
            Assert.True(wb.MenuUndoClick());
            Assert.True(Inked(200, 100));
            Assert.False(Inked(200, 200));

            Assert.False(wb.MenuRedoClick());
            Assert.True(Inked(200, 200));
        }

        [Fact]
        public void ClearThePageCanBeUndone()
        {
            Stroke(50, 150, 350, 150);
            wb.setWhiteboardUsing(0);
            // With true, clearing the page is recorded as its own step, so undo and redo toggle it
            // back and forth as the asserts show.
            wb.MenuClearAll(true);
            Assert.False(Inked(200, 150));

            wb.MenuUndoClick();
            Assert.True(Inked(200, 150));

            wb.MenuRedoClick();
            Assert.False(Inked(200, 150));
            wb.MenuUndoClick();
            Assert.True(Inked(200, 150));
        }

        [Fact]
        public void TextBoxPictureIsOnThePage()
        {
            // ConfirmTextTool hands the rendered text box over as a picture
            Bitmap text = new Bitmap(40, 20);
            using (Graphics g = Graphics.FromImage(text)) g.Clear(Color.Red);
            // A 40×20 picture placed at (100,100) covers x 100–139 and y 100–119. (120,110) lies
            // inside it and (160,110) lies outside.
            wb.AddImage(100, 100, text, 40, 20);
            Assert.True(undoEnabled);

            wb.setWhiteboardUsing(0);
            Assert.Equal(Color.Red.ToArgb(), page.GetPixel(120, 110).ToArgb());
            Assert.False(Inked(160, 110));
        }

        [Fact]
        public void CutRegionIsEmptiedAndUndoBringsItBack()
        {
            Stroke(50, 150, 350, 150);
            // The region passed here covers the line at x=200 but not at x=100, which the next two
            // asserts check.
            wb.draw_select_region_empty(150, 100, 100, 100);
            wb.setWhiteboardUsing(0);
            Assert.False(Inked(200, 150));
            Assert.True(Inked(100, 150));

            wb.MenuUndoClick();
            Assert.True(Inked(200, 150));
        }

        [Fact]
        public void ConfirmedShapeIsOnThePage()
        {
            wb.MenuSetBrushMode(BRUSH_MODE.SHAPE);
            // The draw mode is set after the brush mode is chosen.
            wb.curDrawMode = DRAWING_MODE.RECTANGLE;
            wb.WhiteBoard_MouseDown(this, At(100, 100));
            // The corners (100,100) and (300,200) give an outline. Its top edge at y=101 must be
            // inked and the interior at (200,150) must stay empty, both before and after replay.
            wb.WhiteBoard_ShapeConfirm(DRAWING_MODE.RECTANGLE, new[] { new Point(100, 100), new Point(300, 200) });
            Assert.True(undoEnabled);
            Assert.True(Inked(200, 101));
            Assert.False(Inked(200, 150));

            wb.setWhiteboardUsing(0);
            Assert.True(Inked(200, 101));
            Assert.True(Inked(101, 150));
            Assert.False(Inked(200, 150));
        }

        [Fact]
        public void TranslucentInkBlendsAcrossTheEnlargedPage()
        {
            // Gives the board an 800×600 bitmap and points page at the same bitmap, so later reads
            // see that surface.
            wb.copyToMyImage(page = new Bitmap(2 * W, 2 * H));
            Stroke(50, 150, 350, 150);
            wb.setWhiteboardUsing(0);
            wb.MenuSetBrushMode(BRUSH_MODE.SHAPE);
            wb.setBrushEffect(PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR);
            wb.curDrawMode = DRAWING_MODE.FILL_RECTANGLE;
            wb.WhiteBoard_MouseDown(this, At(100, 100));
            wb.WhiteBoard_ShapeConfirm(DRAWING_MODE.RECTANGLE, new[] { new Point(100, 100), new Point(300, 200) });
            // (200,150) lies on the earlier opaque stroke and inside the translucent filled area.
            // Alpha must stay 255 there.
            Assert.Equal(255, page.GetPixel(200, 150).A);

            wb.MenuSetBrushMode(BRUSH_MODE.COLOR1);
            wb.setBrushEffect(PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR);
            // This stroke runs to x=750, beyond the original 400-px width. It checks that
            // translucent ink reaches the enlarged part of the page after replay.
            Stroke(50, 500, 750, 500);
            wb.setWhiteboardUsing(0);
            Assert.Equal(255, page.GetPixel(200, 150).A);
            Assert.True(Inked(700, 500));
        }

        [Fact]
        public void PagesKeepTheirOwnStrokes()
        {
            Stroke(50, 100, 350, 100);
            // Adding a page switches to it, and the new page is empty, as the next two asserts
            // show.
            wb.addNewWhiteboard();
            Assert.Equal(2, wb.getPureWhiteboardList().Count);
            Assert.False(Inked(200, 100));
            Stroke(50, 200, 350, 200);

            wb.setWhiteboardUsing(0);
            Assert.True(Inked(200, 100));
            Assert.False(Inked(200, 200));

            wb.setWhiteboardUsing(1);
            // Removing page 1 is expected to return 0 and show page 0 with its stroke.
            Assert.Equal(0, wb.removeWhiteboard());
            Assert.Single(wb.getPureWhiteboardList());
            Assert.True(Inked(200, 100));
            Assert.False(Inked(200, 200));

            // Two new pages get indices 1 and 2, and the stroke goes on page 2. Removing page 0
            // then shifts the later pages down. The shown page has neither stroke, and index 1 now
            // holds page 2's stroke.
            wb.addNewWhiteboard();
            wb.addNewWhiteboard();
            Stroke(50, 200, 350, 200);
            wb.setWhiteboardUsing(0);
            wb.removeWhiteboard();
            Assert.False(Inked(200, 100) || Inked(200, 200));
            wb.setWhiteboardUsing(1);
            Assert.True(Inked(200, 200));
        }

        [Fact]
        public void BackgroundModeAndTypeBelongToTheirLayer()
        {
            Stroke(50, 150, 350, 150);
            // In DRAWING mode the whiteboard strokes are not on the page. Switching back to
            // WHITEBOARD shows them again.
            wb.MenuSetBkgndMode(BACKGROUND_MODE.DRAWING);
            Assert.False(Inked(200, 150));
            wb.MenuSetBkgndMode(BACKGROUND_MODE.WHITEBOARD);
            Assert.True(Inked(200, 150));

            wb.addNewWhiteboard();
            // GRID is set on page 1 only. Page 0 keeps EMPTY, so the background type is stored per
            // page.
            wb.setCurWhiteboardType(BACKGROUND_TYPE.GRID);
            wb.setWhiteboardUsing(0);
            Assert.Equal(BACKGROUND_TYPE.EMPTY, wb.getCurWhiteboardType());
            wb.setWhiteboardUsing(1);
            Assert.Equal(BACKGROUND_TYPE.GRID, wb.getCurWhiteboardType());
        }

        [Fact]
        public void ExportAsJpgAndPdf()
        {
            // A Guid makes the temp names unique. ChangeExtension turns name.jpg into name.all.pdf
            // and name.pdf.
            string jpg = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
            string pdfAll = Path.ChangeExtension(jpg, ".all.pdf"), pdfPage = Path.ChangeExtension(jpg, ".pdf");
            Stroke(50, 150, 350, 150);
            wb.addNewWhiteboard();
            Stroke(50, 150, 350, 150);
            var options = new Dictionary<string, string>();
            // The callback returns the same dictionary on every export, so changing options
            // between calls steers each export.
            wb.openExportAsDialog = total => options;
            try
            {
                options["FileType"] = "jpg";
                options["exportAsFileName"] = jpg;
                wb.exportWhiteboard();
                byte[] head = File.ReadAllBytes(jpg);
                // A JPEG file begins with the bytes FF D8 FF.
                Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, new[] { head[0], head[1], head[2] });
                using (Bitmap exported = new Bitmap(jpg))
                    Assert.True(exported.GetPixel(200, 150).R > 200 && exported.GetPixel(200, 100).B > 200);

                options["FileType"] = "pdf";
                options["SaveRange"] = "all";
                options["exportAsFileName"] = pdfAll;
                wb.exportWhiteboard();
                // "all" writes both pages, so the PDF must have 2 pages.
                Assert.Equal(2, PdfReader.Open(pdfAll, PdfDocumentOpenMode.Import).PageCount);

                options["SaveRange"] = "current";
                options["exportAsFileName"] = pdfPage;
                wb.exportWhiteboard();
                // For the "current" export the test keeps pumping Windows messages and retrying
                // the open, ignoring errors, until the file yields a page count or 20 seconds
                // pass.
                DateTime until = DateTime.Now.AddSeconds(20);
                int pages = 0;
                while (pages == 0 && DateTime.Now < until)
                {
                    Application.DoEvents();
                    try { pages = PdfReader.Open(pdfPage, PdfDocumentOpenMode.Import).PageCount; } catch (Exception) { }
                }
                Assert.Equal(1, pages);
            }
            finally
            {
                // File.Delete does not throw for a missing file, so cleanup still works when an
                // export failed early.
                foreach (string f in new[] { jpg, pdfAll, pdfPage }) File.Delete(f);
            }
        }

        [Fact]
        public void IwaFileOpensIntoANewWhiteboardWithTheSameStrokes()
        {
            string iwa = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".iwa");
            wb.copyToMyImage(page = new Bitmap(2 * W, 2 * H));
            Stroke(50, 150, 350, 150);
            // The history saved to the file holds a stroke, a clear, and then two more strokes.
            // The undo checks below step back through exactly that sequence.
            wb.MenuClearAll(true);
            Stroke(50, 100, 350, 100);
            Stroke(50, 200, 750, 200);
            int ink = wb.currentBrushColor.ToArgb();
            wb.openExportAsDialog = total => new Dictionary<string, string> { ["FileType"] = "iwa", ["exportAsFileName"] = iwa };
            try
            {
                wb.exportWhiteboard();
                using (WhiteBoard opened = Board())
                {
                    // Building the second board has already replaced page with that board's empty
                    // output.
                    Assert.False(Inked(200, 100));
                    opened.copyToMyImage(page = new Bitmap(2 * W, 2 * H));
                    // Loading the history draws both saved strokes onto the new 800×600 page,
                    // including the one at x=700. One undo removes the y=200 stroke. Two more
                    // undos remove the y=100 stroke and then undo the clear, which brings back the
                    // first stroke.
                    opened.load_UndoRedoList_to_Program(AnnotatorFileIO.open_IWA_File(iwa) as List<UndoRedo>);
                    Assert.Equal(ink, page.GetPixel(200, 100).ToArgb());
                    Assert.Equal(ink, page.GetPixel(700, 200).ToArgb());
                    Assert.False(Inked(200, 150));
                    Assert.True(opened.MenuUndoClick());
                    Assert.False(Inked(200, 200));
                    opened.MenuUndoClick();
                    opened.MenuUndoClick();
                    Assert.True(Inked(200, 150));
                }
            }
            finally
            {
                File.Delete(iwa);
            }
        }

        [Fact]
        public void StampAndMoveScrollPressesKeepTheDrawingBrush()
        {
            foreach (BRUSH_MODE mode in new[] { BRUSH_MODE.STAMP, BRUSH_MODE.MOVESCROLL })
            {
                // In both modes a press must leave the current brush as the COLOR1 brush chosen in
                // Board().
                wb.MenuSetBrushMode(mode);
                wb.WhiteBoard_MouseDown(this, At(100, 100));
                Assert.Equal(BRUSH_MODE.COLOR1, wb.listColor.CurrentBrush.BrushMode);
            }
        }

        [Fact]
        public void ScreenCaptureOverTheDrawingLayerHoldsTheScreen()
        {
            Bitmap shot = null;
            wb.showInCopyItemDialog = bmp => shot = bmp;
            wb.MenuSetBkgndMode(BACKGROUND_MODE.DRAWING);
            // Captures a 40×30 area while the drawing layer is shown. The bitmap passed to
            // showInCopyItemDialog must be opaque at its centre.
            wb.snapFull(new Rectangle(0, 0, 40, 30));
            Assert.Equal(255, shot.GetPixel(20, 15).A);
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            Setting setting = wb.iwbSetting;
            int width = setting.text.PenWidth;
            DRAWING_MODE shape = setting.shape.DrawShape;
            try
            {
                setting.text.PenWidth = width + 7;
                setting.shape.DrawShape = DRAWING_MODE.FILL_CIRCLE;
                // These settings are persisted. A new Setting must read back the changed values,
                // and the finally block restores the old ones so later runs start from them.
                setting.Save();

                Setting read = new Setting();
                Assert.Equal(width + 7, read.text.PenWidth);
                Assert.Equal(DRAWING_MODE.FILL_CIRCLE, read.shape.DrawShape);
            }
            finally
            {
                setting.text.PenWidth = width;
                setting.shape.DrawShape = shape;
                setting.Save();
            }
        }

        [Fact]
        public void RemovingAPageMovesTheLabelsOfLaterPages()
        {
            IWBGraphicsList list = new IWBGraphicsList();
            Label first = new Label(), third = new Label();
            // Labels go on pages 0 and 2. Removing page 1 must move the page-2 label to index 1
            // and leave index 2 empty.
            list.AddLabel(0, first);
            list.AddLabel(2, third);
            list.RemoveShapeList(1);
            Assert.Same(first, Assert.Single(list.GetLabelList(0)));
            Assert.Same(third, Assert.Single(list.GetLabelList(1)));
            Assert.Empty(list.GetLabelList(2));
        }

        [Fact]
        public void APressThatDrawsNothingKeepsUndoAndRedo()
        {
            Stroke(50, 150, 350, 150);
            wb.setWhiteboardUsing(0);
            wb.MenuUndoClick();
            wb.MenuSetBrushMode(BRUSH_MODE.STAMP);
            // After the only stroke has been undone, a drag in stamp mode returns no shape. The
            // undo flag stays false, and the redo step is still there, as the redo below shows.
            Assert.Null(Stroke(100, 100, 120, 100));
            Assert.False(undoEnabled);

            wb.MenuRedoClick();
            Assert.True(Inked(200, 150));
        }

        /// <summary>
        /// A minimal public type with one list property, used as the input for CloneObject.
        /// </summary>
        public class Strokes { public List<string> Names { get; set; } }

        [Fact]
        public void CloneCopiesAListProperty()
        {
            Strokes source = new Strokes { Names = new List<string> { "a", "b" } };
            Strokes clone = (Strokes)Utility.CloneObject(source);
            // The clone must hold a different list with equal contents.
            Assert.NotSame(source.Names, clone.Names);
            Assert.Equal(source.Names, clone.Names);
        }

        [Fact]
        public void BrushListFollowsTheBrushMode()
        {
            Setting s = wb.iwbSetting;
            var modes = new[] { (BRUSH_MODE.COLOR2, s.color2), (BRUSH_MODE.ERASE, s.eraser_transparent), (BRUSH_MODE.SHAPE, s.shape), (BRUSH_MODE.COLOR1, s.color1) };
            foreach (var (mode, section) in modes)
            {
                wb.MenuSetBrushMode(mode);
                Assert.Equal(mode, wb.listColor.CurrentBrush.BrushMode);
                // Each mode reports the pen width from its own settings section.
                Assert.Equal(section.PenWidth, wb.currentBrushWidth);
            }

            // COLOR1 is active at this point, so the new thickness does not affect COLOR2. COLOR2
            // still reports its stored width afterwards.
            wb.setBrushThickness(s.color2.PenWidth + 3);
            wb.MenuSetBrushMode(BRUSH_MODE.COLOR2);
            Assert.Equal(s.color2.PenWidth, wb.currentBrushWidth);
            wb.MenuSetBrushMode(BRUSH_MODE.ERASER_TRANSPARENT);
            // The transparent eraser mode maps to the ERASE draw mode.
            Assert.Equal(DRAWING_MODE.ERASE, wb.curDrawMode);
        }

        [Fact]
        public void PageListStaysInBounds()
        {
            IWBBackgroundList list = new IWBBackgroundList();
            list.AddWhiteBoard(true);
            list.AddWhiteBoard(true);
            // After two adds the index is 2 and on the last page, so paging right stays at 2.
            // Paging home and then left stays at 0.
            Assert.Equal(2, list._indexWB);
            list.wbPageRight();
            Assert.Equal(2, list._indexWB);
            list.wbPageHome();
            list.wbPageLeft();
            Assert.Equal(0, list._indexWB);

            for (int i = 0; i < 3; i++)
                list.RemoveWhiteboard();
            Assert.Equal(1, list.GetWhiteBoardCount());
            Assert.Equal(BACKGROUND_MODE.WHITEBOARD, list.CurrentBkgnd.Mode);
        }
    }
}
