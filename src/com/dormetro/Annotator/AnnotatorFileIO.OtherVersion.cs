/*
 * Reads and writes annotation files stored as a binary-serialized Hashtable, whose "version" entry
 * selects the layout and whose "drawActionSet" entry holds the shapes paired with their actions.
 * open_IWA_File turns each stored pair back into an UndoRedo entry. For a single-whiteboard file
 * it returns one list; for a multi-pen file it returns per-board lists plus background images.
 * writeMultiPenBoardData does the reverse for an array of boards and always writes the multi-pen
 * version, so its files are read back by the version 2 branch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Windows.Forms;
using System.Collections;
using System.Windows.Shapes;
using iwb;
using System.Runtime.Serialization;
using com.dormetro.iw_driver.IPC;
using System.Security.Permissions;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

using Shape = System.Drawing.Drawing2D;

namespace com.dormetro.Annotator
{
    public class AnnotatorFileIO
    {
        /// <summary>
        /// Overwritten by every open_IWA_File call whose header deserializes, before any branch is
        /// chosen, so it also holds versions for which null was returned.
        /// </summary>
        public static double Opened_Iwa_version = 0;
        public static readonly double IWA_VERSION_ONLY_ONE_WHITEBOARD = 1;
        public static readonly double IWA_VERSION_ONLY_MULTIPEN_BOARD = 2;

        public static Object open_IWA_File(string filePath)//開啟.iwa檔iwa≈intelligent whiteboard annotator
        {
            Hashtable table = null;
            // The stream opens before the try, so a missing or unreadable path throws to the
            // caller instead of showing the message box; once it is open, the finally closes it on
            // every path.
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new com.dormetro.annotator.CustomizedBinder();
            Console.WriteLine("開始還原序列化物件......");
            try
            {
                table = (Hashtable)bf.Deserialize(fs);
                // The entry must be a boxed double: a missing key or another numeric type throws
                // while unboxing, which ends in the catch and a null result.
                Opened_Iwa_version = (double)table["version"];
                if ((double)table["version"] == IWA_VERSION_ONLY_ONE_WHITEBOARD)
                {
                    List<UndoRedo> undoRedoList = new List<UndoRedo>();
                    DrawActionSet drawActionSet = null;
                    drawActionSet = (DrawActionSet)table["drawActionSet"];
                    for (int i = 0; i < drawActionSet.DrawActionList.Count; i++)
                    {
                        undoRedoList.Add(new UndoRedo(IWBShape_Serializable.convert_IWBShape_Serializable_to_IWBShape(drawActionSet.DrawActionList[i].Property1), drawActionSet.DrawActionList[i].Property2));
                    }
                    return undoRedoList;
                }
                else if ((double)table["version"] == IWA_VERSION_ONLY_MULTIPEN_BOARD)
                {
                    DrawActionSet drawActionSet = null;
                    drawActionSet = (DrawActionSet)table["drawActionSet"];
                    // Both arrays take the board count, so index i means the same board in each;
                    // two boards holding 3 and 0 shapes give lists of 3 and 0 entries and two
                    // image slots.
                    List<UndoRedo>[] undoRedoLists = new List<UndoRedo>[drawActionSet.MultiPenDrawActionList.Length];
                    object[] bgImage = new object[drawActionSet.MultiPenDrawActionList.Length];
                    for (int j = 0; j < undoRedoLists.Length; j++)
                    {
                        undoRedoLists[j] = new List<UndoRedo>();
                    }
                    for (int i = 0; i < drawActionSet.MultiPenDrawActionList.Length; i++)
                    {
                        for (int j = 0; j < drawActionSet.MultiPenDrawActionList[i].Count; j++)
                        {
                            undoRedoLists[i].Add(new UndoRedo(IWBShape_Serializable.convert_IWBShape_Serializable_to_IWBShape(drawActionSet.MultiPenDrawActionList[i][j].Property1), drawActionSet.MultiPenDrawActionList[i][j].Property2));
                        }
                        bgImage[i] = (drawActionSet.MultiPenFrameBgImage as object[])[i];
                    }
                    return new Dictionary<string, Object>() { { "UndoRedo", undoRedoLists }, { "bgImage", bgImage } };

                }
                // Any other version value gives null, though Opened_Iwa_version has already taken
                // it.
                return null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Open IWA Failed");
            }
            finally
            {
                fs.Close();
            }
            return null;
        }
        public static void writeMultiPenBoardData(string fileName, Object boardData)
        {
            // boardData must be an IWBGraphicsList[]; any other type makes this null, and the
            // Length read below throws.
            IWBGraphicsList[] graphicsListArray = boardData as IWBGraphicsList[];
            Hashtable table = new Hashtable();
            DrawActionSet draw = new DrawActionSet();
            draw.MultiPenDrawActionList = new List<DrawAction>[graphicsListArray.Length];
            draw.MultiPenFrameBgImage = new object[graphicsListArray.Length];
            for (int i = 0; i < graphicsListArray.Length; i++)
            {
                draw.MultiPenDrawActionList[i] = new List<DrawAction>();
                List<UndoRedo> list = graphicsListArray[i].GetShapeList(0);
                for (int j = 0; j < list.Count; j++)
                {
                    // Property1 takes the serializable form of the shape and Property2 its action,
                    // the pair the reader converts back.
                    draw.MultiPenDrawActionList[i].Add(new DrawAction() { Property1 = IWBShape_Serializable.convert_IWBShape_to_IWBShape_Serializable(list[j].DrawingShape), Property2 = list[j].MyAction });
                }
                (draw.MultiPenFrameBgImage as object[])[i] = graphicsListArray[i].bgImage;
            }
            table.Add("version", IWA_VERSION_ONLY_MULTIPEN_BOARD);
            table.Add("drawActionSet", draw);
            //序列化

            IFormatter formatter = new BinaryFormatter();
            // FileMode.Create replaces an existing file, and the using block closes the stream
            // even when serialization throws.
            using (Stream stream = File.Open(fileName, FileMode.Create))
            {
                formatter.Serialize(stream, table);
                //編輯上述參數後，需進行關閉文件路徑
            }
        }
    }
}
