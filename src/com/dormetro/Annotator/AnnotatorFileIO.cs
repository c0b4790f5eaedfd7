/*
 * Loads and saves whiteboard annotation files stored as a binary-serialized Hashtable, with a
 * numeric "version" and a "drawActionSet" of shapes paired with actions. open_IWA_File chooses a
 * layout by exact version match and converts each stored shape back into an UndoRedo entry. What
 * it returns depends on the version: a bare List<UndoRedo> for 1, and a dictionary for 1.1 and 2,
 * with a single list or an array of lists under "UndoRedo". writeMultiPenBoardData saves an array
 * of boards in the version 2 layout. Reading goes through CustomizedBinder; saving uses a plain
 * BinaryFormatter.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using com.dormetro.windows;
using System.Runtime.Serialization.Formatters.Binary;
using iwb;

namespace com.dormetro.annotator
{
    public class AnnotatorFileIO
    {


        /// <summary>
        /// Set by each open_IWA_File call whose header deserializes, before the version is checked,
        /// so it also records versions that end in a null result.
        /// </summary>
        public static double Opened_Iwa_version = 0;

        public static readonly double IWA_VERSION_ONLY_ONE_WHITEBOARD = 1;
        public static readonly double IWA_VERSION_ONLY_ONE_WHITEBOARD_with_bg_type = 1.1;    // with whiteboard's background type and its value      ( i.e. WhbdBG.plain = 0, WhbdBG.grid = 1 , WhbdBG.dot =2)
        public static readonly double IWA_VERSION_ONLY_MULTIPEN_BOARD = 2;

        public static object open_IWA_File(string filePath)
        {
            Hashtable boardData = null;
            // Opened outside the try, so a bad path throws to the caller with no message box; once
            // it is open, the finally closes it on every path, the early returns included.
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new CustomizedBinder();
            //===
            Console.WriteLine("開始還原序列化物件......");
            try
            {
                boardData = (Hashtable)bf.Deserialize(fs);
                // The entry must be a boxed double; a missing or differently typed "version"
                // throws on unboxing and lands in the catch. The exact comparisons match 1.1 only
                // when the stored double equals that literal.
                Opened_Iwa_version = (double)boardData["version"];

                if ((double)boardData["version"] == IWA_VERSION_ONLY_ONE_WHITEBOARD)     // open file which content only one white board
                {
                    List<UndoRedo> listUndoRedo = new List<UndoRedo>();
                    DrawActionSet drawActions = (DrawActionSet)boardData["drawActionSet"];

                    for (int i1 = 0; i1 < drawActions.DrawActionList.Count; i1++)
                    {
                        listUndoRedo.Add(new UndoRedo(IWBShape_Serializable.convert_IWBShape_Serializable_to_IWBShape(drawActions.DrawActionList[i1].Property1), drawActions.DrawActionList[i1].Property2));   // property1 : Shape_Serializable > property1:Shape >Undo/Redo
                    }

                    return listUndoRedo;
                }

                else if ((double)boardData["version"] == IWA_VERSION_ONLY_ONE_WHITEBOARD_with_bg_type)     // open file which content only one white board and its background type
                {
                    List<UndoRedo> listUndoRedo = new List<UndoRedo>();
                    DrawActionSet drawActions = (DrawActionSet)boardData["drawActionSet"];

                    for (int i1 = 0; i1 < drawActions.DrawActionList.Count; i1++)
                    {
                        listUndoRedo.Add(new UndoRedo(IWBShape_Serializable.convert_IWBShape_Serializable_to_IWBShape(drawActions.DrawActionList[i1].Property1), drawActions.DrawActionList[i1].Property2));   // property1 : Shape_Serializable > property1:Shape >Undo/Redo
                    }

                    // Unlike version 1, this layout returns a dictionary, and its "UndoRedo" entry
                    // is one list, not the array of lists that version 2 gives.
                    Dictionary<string, object> dictRet = new Dictionary<string, object>();
                    dictRet.Add("UndoRedo", listUndoRedo);

                    // A file of this version without the entry still opens; the dictionary then
                    // lacks the key rather than holding null.
                    if (boardData.ContainsKey("whiteboard_bg_type"))
                    {
                        dictRet.Add("whiteboard_bg_type", boardData["whiteboard_bg_type"]);
                    }                   

                    return dictRet;
                }

                else if ((double)boardData["version"] == IWA_VERSION_ONLY_MULTIPEN_BOARD)     // open file which content multi-pen boards and their background images
                {
                    DrawActionSet drawActions = (DrawActionSet)boardData["drawActionSet"];
                    // Lists and images share the board count, so index i belongs to the same board
                    // in both; boards holding 3 and 0 shapes give lists of 3 and 0 entries and two
                    // image slots.
                    List<UndoRedo>[] undoRedoLists = new List<UndoRedo>[drawActions.MultiPenDrawActionList.Length];
                    object[] bgImage = new object[drawActions.MultiPenDrawActionList.Length];
                    for (int i1 = 0; i1 < drawActions.MultiPenDrawActionList.Length; i1++)
                    {
                        undoRedoLists[i1] = new List<UndoRedo>();
                        for (int i2 = 0; i2 < drawActions.MultiPenDrawActionList[i1].Count; i2++)
                        {
                            undoRedoLists[i1].Add(new UndoRedo(IWBShape_Serializable.convert_IWBShape_Serializable_to_IWBShape(drawActions.MultiPenDrawActionList[i1][i2].Property1), drawActions.MultiPenDrawActionList[i1][i2].Property2));
                        }
                        bgImage[i1] = drawActions.MultiPenFrameBgImage[i1];
                    }

                    Dictionary<string, object> dictRet = new Dictionary<string, object>();
                    dictRet.Add("UndoRedo", undoRedoLists);
                    dictRet.Add("bgImage", bgImage);
                    return dictRet;
                }



            }
            catch (Exception ex)
            {
                // Any failure in the try is logged in full and shown as one generic message; the
                // method then returns null, as it also does for an unmatched version.
                Console.WriteLine(ex.ToString());
                System.Windows.Forms.MessageBox.Show("Open IWA Failed");
            }
            finally
            {
                fs.Close();
            }
            //===
            return null;
        }



        public static void writeMultiPenBoardData(string fileName, object boardData)
        {
            // Callers must pass an IWBGraphicsList[]; any other type gives null here, and the
            // Length reads below throw before the file is opened.
            IWBGraphicsList[] wgl = boardData as IWBGraphicsList[];

            Hashtable ht_Iwa = new Hashtable();
            DrawActionSet drawActions = new DrawActionSet();


            drawActions.MultiPenDrawActionList = new List<DrawAction>[wgl.Length];
            drawActions.MultiPenFrameBgImage = new object[wgl.Length];

            // start writing
            for (int i1 = 0; i1 < wgl.Length; i1++) // each pen ( IWhiteboard )
            {
                drawActions.MultiPenDrawActionList[i1] = new List<DrawAction>();
                List<UndoRedo> ur = wgl[i1].GetShapeList(0); // get that pen's shapeList
                for (int i2 = 0; i2 < ur.Count; i2++)   // each shape
                {
                    drawActions.MultiPenDrawActionList[i1].Add(new DrawAction()
                    {
                        Property1 = IWBShape_Serializable.convert_IWBShape_to_IWBShape_Serializable(ur[i2].DrawingShape),   // property1 : Shape_Serializable
                        Property2 = ur[i2].MyAction    // property2 : action
                    });
                }
                drawActions.MultiPenFrameBgImage[i1] = wgl[i1].bgImage; // Get each IWhiteboard's bgImage (if any).
            }

            // Always version 2, so the file is read back by the multi-pen branch as a dictionary
            // of lists and images.
            ht_Iwa.Add("version", IWA_VERSION_ONLY_MULTIPEN_BOARD);     // for this file version. 
            ht_Iwa.Add("drawActionSet", drawActions);


            BinaryFormatter bf = new BinaryFormatter();

            // FileMode.Create truncates an existing file, and the using block closes the stream
            // even if Serialize throws.
            using (Stream stream = File.Open(fileName, FileMode.Create))
            {
                bf.Serialize(stream, ht_Iwa);
            }
        }
    }

}
