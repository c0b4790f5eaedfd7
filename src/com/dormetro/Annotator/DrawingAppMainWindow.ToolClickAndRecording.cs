/*
 * Handles main-menu tool clicks on the annotation overlay and runs screen recording or live
 * broadcast. toolClick first focuses the window, closes the compass, and finishes any pending
 * shape, text or box selection. Each tool case then sets the brush mode, places the matching
 * plate, sets the cursor and sets the overlay opacity and receive_event_layer. A full-screen
 * recording starts when the prompt's timeUpExe, set to start_recordTimer, calls
 * start_stop_rec(true). That builds a VideoGenerator and captures either with a 30 fps
 * DispatcherTimer using BitBlt on Windows 6.1 or with a native frame-grabber callback; both paint
 * the cursor, flip the frame and pass it to WriteFrame. start_stop_rec(false) releases capture
 * resources, closes the generator and, for file recordings, moves or deletes the temporary file
 * through a save dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.Drawing;
using System.Windows.Threading;
using System.Diagnostics;
using System.Windows.Media.Animation;
using com.dormetro.Dormetro_MISC;
using System.Collections.Generic;
using WpfCustomFileDialog;
using System.Linq;
using com.dormetro.windows;
using MF_VideoRecording;
using Microsoft.Win32;
using Google.Apis.Auth.OAuth2;
using Newtonsoft.Json;
using System.Security.Cryptography;
using static MF_VideoRecording.VideoGenerator;
using System.Runtime.InteropServices;

#pragma warning disable VSTHRD100 // 避免使用 async void 方法
#pragma warning disable IDE0060
#pragma warning disable CS1998

namespace com.dormetro.annotator {
    public partial class DrawingAppMainWindow : CustomWindow {
        #region toolClick
        /// <summary>
        /// sender is only read by the snap and record cases, which expect a string sub-command such
        /// as "snapFull", "recordArea" or "stopRecord"; other tools can pass null.
        /// </summary>
        public void toolClick(MenuTool tool, object sender = null) {
            try {
                // Any exception from Activate is swallowed so a failed focus request never blocks
                // the tool switch.
                this.Activate();//Set main window to foucus.
            } catch (Exception) { }


            // Only undo, redo and trashcan leave the compass open; every other tool closes it
            // before acting.
            if (tool != MenuTool.undo &&
                tool != MenuTool.redo &&
                tool != MenuTool.trashcan) {/// <see cref="MainWindow.Closed"/>,實際確定關閉也會出發到此，可能會出錯。
                                            //e.g. 確認刪除指南針後，如果工具列是按著redo、undo會出現錯誤。

                this.CloseCompass(); //指南針；開啟期間禁止任何menu動作
            }

            ///開啟手勢時、颱風選單指標顯示出來；關閉桌面時隱藏
            whiteboardMenu.uc_zoommover.Visibility = Visibility.Hidden;

            // The shape being edited is confirmed before anything else, so the brush and plate
            // changes below never apply to an unconfirmed shape.
            MainWindow_ConfirmShape();

            // Text editing is finished for every click except shape_1 while text mode or the text
            // brush is active; in that one case the text stays open so the shape_1 case can show
            // the text plate for it.
            if ((whiteBoardForm.curDrawMode != iwb.DRAWING_MODE.TEXT &&
                currentBrushShape != BrushShape.text) ||
                tool != MenuTool.shape_1) {

                finishAllTextTool();
            }

            // Runs for every tool, including undo, redo and trashcan.
            finishAllRectBounding();//確認框選後如果按下的不是colorTool

            // The drawing tools share one sequence: set the plate mode, place the plate relative
            // to the menu top, apply the brush, load saved settings, hide other submenus, set the
            // cursor, then set windowOpacity to 0.01 and show receive_event_layer.
            switch (tool) {
                case MenuTool.color_1:
                    #region color_1
                    // color_1 and color_2 differ only in which saved color (iwbSetting.color1 or
                    // color2) and which default color the plate loads.
                    mainColorPlate.colorPlateMode = ColorPlateMode.mode1;
                    Canvas.SetTop(mainColorPlate, 26d + Canvas.GetTop(mainMenu));

                    whiteBoardForm.MenuSetBrushMode(this.mainMenu.currentBrush);

                    mainColorPlate.setColorPlate_to_setting(iwbSetting.color1);
                    mainColorPlate.use_for_defaultColor = mainColorPlate.defaultColor1;
                    hideSomeSubMenu(mainColorPlate);

                    SetMainWindowCursor(iwb.CURSOR_STATUS.DRAWING);

                    windowOpacity.Opacity = 0.01;
                    receive_event_layer.Visibility = Visibility.Visible;

                    break;
                #endregion
                case MenuTool.color_2:
                    #region color_2
                    mainColorPlate.colorPlateMode = ColorPlateMode.mode1;
                    Canvas.SetTop(mainColorPlate, 26d + Canvas.GetTop(mainMenu));

                    whiteBoardForm.MenuSetBrushMode(this.mainMenu.currentBrush);

                    mainColorPlate.setColorPlate_to_setting(iwbSetting.color2);
                    mainColorPlate.use_for_defaultColor = mainColorPlate.defaultColor2;
                    hideSomeSubMenu(mainColorPlate);

                    SetMainWindowCursor(iwb.CURSOR_STATUS.DRAWING);

                    windowOpacity.Opacity = 0.01;
                    receive_event_layer.Visibility = Visibility.Visible;

                    break;
                #endregion
                // One plate serves both text and shapes; text mode is chosen when either the
                // form's draw mode is TEXT or the current brush shape is text.
                case MenuTool.shape_1:
                   #region shape_1
                    if (whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.TEXT ||
                        currentBrushShape == BrushShape.text) {

                        // Unlike the shape branch, the text branch leaves windowOpacity and
                        // receive_event_layer as they are.
                        mainColorPlate.colorPlateMode = ColorPlateMode.textToolMode;
                        Canvas.SetTop(mainColorPlate, 26d + Canvas.GetTop(mainMenu));

                        whiteBoardForm.MenuSetBrushMode(this.mainMenu.currentBrush);

                        this.brushShapeClick(currentBrushShape);

                        mainColorPlate.setColorPlate_to_setting(iwbSetting.text);
                        hideSomeSubMenu(mainColorPlate);

                        SetMainWindowCursor(iwb.CURSOR_STATUS.DRAWING);

                    } else {
                        mainColorPlate.colorPlateMode = ColorPlateMode.mode2;
                        Canvas.SetTop(mainColorPlate, 26d + Canvas.GetTop(mainMenu));

                        whiteBoardForm.MenuSetBrushMode(this.mainMenu.currentBrush);

                        this.brushShapeClick(currentBrushShape);

                        mainColorPlate.setColorPlate_to_setting(iwbSetting.shape);
                        hideSomeSubMenu(mainColorPlate);

                        SetMainWindowCursor(iwb.CURSOR_STATUS.DRAWING);

                        windowOpacity.Opacity = 0.01;
                        receive_event_layer.Visibility = Visibility.Visible;
                    }
                    break;
                #endregion
                case MenuTool.stamp:
                    #region stamp
                    // The stamp plate is reset to normal_mode on each click before being shown.
                    stampPlate.plateMode = UC_StampPlate.StampPlateMode.normal_mode;
                    whiteBoardForm.MenuSetBrushMode(this.mainMenu.currentBrush);

                    hideSomeSubMenu(stampPlate);

                    SetMainWindowCursor(iwb.CURSOR_STATUS.STAMP);

                    windowOpacity.Opacity = 0.01;

                    // recalc_position runs before scaleFactor is read below.
                    recalc_position();
                    // Places the plate level with the stamp button: the button's on-screen offset
                    // below the menu is divided by scaleFactor to get canvas units, e.g. 150 px at
                    // scaleFactor 1.5 gives 100, added to the menu's canvas top.
                    Canvas.SetTop(stampPlate, (this.mainMenu.stamp.PointToScreen(new System.Windows.Point(0, 0)).Y - this.mainMenu.PointToScreen(new System.Windows.Point(0, 0)).Y) / scaleFactor + Canvas.GetTop(mainMenu));

                    receive_event_layer.Visibility = Visibility.Visible;
                    break;
                #endregion
                case MenuTool.eraser:
                    #region eraser
                    setFormMyImage(); // set myImage to form for STAMP eraser tool

                    mainColorPlate.colorPlateMode = ColorPlateMode.mode3;
                    // The eraser plate sits 220 units below the menu top, where the color and
                    // shape plates use 26.
                    Canvas.SetTop(mainColorPlate, 220d + Canvas.GetTop(mainMenu));

                    whiteBoardForm.MenuSetBrushMode(this.mainMenu.currentBrush);

                    mainColorPlate.setColorPlate_to_setting(iwbSetting.eraser_transparent);
                    hideSomeSubMenu(mainColorPlate);

                    SetMainWindowCursor(iwb.CURSOR_STATUS.ERASER);

                    windowOpacity.Opacity = 0.01;
                    receive_event_layer.Visibility = Visibility.Visible;

                    break;
                #endregion
                case MenuTool.mouse:
                    #region mouse
                    // Mouse mode hides the color plate, sets windowOpacity to 0.0 rather than 0.01
                    // and hides receive_event_layer.
                    mainColorPlate.Visibility = Visibility.Hidden;

                    whiteBoardForm.MenuSetBrushMode(this.mainMenu.currentBrush);

                    windowOpacity.Opacity = 0.0;

                    SetMainWindowCursor(iwb.CURSOR_STATUS.DEFAULT);
                    hideSomeSubMenu(null);

                    receive_event_layer.Visibility = Visibility.Hidden;

                    break;
                #endregion
                case MenuTool.lassoTool:
                    // Tools are hidden before the lasso region selection starts.
                    setToolVisibility(false);
                    Start_select_region(iwb.SELECT_REGION_STYLE_TYPE.LASSO_TOOL_TYPE);
                    break;
                case MenuTool.measureTool:
                    #region measureTool
                    // Acts as a toggle: a click while the submenu is visible only hides submenus;
                    // otherwise the measurement submenu opens beside the measure button, placed
                    // the same way as the stamp plate.
                    if (submenu.Visibility == Visibility.Visible) {
                        hideSomeSubMenu(null);
                    } else {
                        submenu.setToolMode(SubmenuToolMode.measurement);
                        submenu.Visibility = Visibility.Visible;
                        hideSomeSubMenu(submenu);
                        recalc_position();
                        Canvas.SetTop(submenu, (this.mainMenu.measureTool.PointToScreen(new System.Windows.Point(0, 0)).Y - this.mainMenu.PointToScreen(new System.Windows.Point(0, 0)).Y) / scaleFactor + Canvas.GetTop(mainMenu));
                    }
                    break;
                #endregion
                case MenuTool.shade:
                    showSubmenu(SubmenuToolMode.shade, this.mainMenu.shadeTool);
                    break;
                case MenuTool.snap:
                    // A non-string sender (e.g. a button click) opens the snap submenu; "snapFull"
                    // or "snapArea" runs the capture directly, and any other string does nothing.
                    if (!(sender is string)) {
                        showSubmenu(SubmenuToolMode.snap, this.mainMenu.snapTool);
                        break;
                    }
                    if (sender != null && (string)sender == "snapFull") {
                        this.SubmenuClick(UC_Submenu2.submenuClickType.snapFull);
                    } else if (sender != null && (string)sender == "snapArea") {
                        this.SubmenuClick(UC_Submenu2.submenuClickType.snapArea);
                    }
                    break;
                case MenuTool.importImg:
                    #region importImg
                    // When the viewer is already visible it is passed to hideSomeSubMenu,
                    // otherwise null is; toggleUI_Visibility then flips it, and LoadImages runs on
                    // every click, including the one that closes it.
                    if (photoViewer.Visibility == Visibility.Visible) {
                        hideSomeSubMenu(photoViewer);
                    } else {
                        hideSomeSubMenu(null);
                    }
                    toggleUI_Visibility(photoViewer);

                    photoViewer.LoadImages();
                    break;
                #endregion
                case MenuTool.keyboard:
                    AddVirtualKeyboard();
                    break;
                case MenuTool.presenterTool:
                    #region presenterTool
                    String pp2Exe_path;
                    // The program is launched only when it is reported installed and the returned
                    // path is non-empty; otherwise the message text comes from the last merged
                    // resource dictionary.
                    if (DORMETRO_MISC.is_presenter_installed(out pp2Exe_path) &&
                        pp2Exe_path != "") {
                        Process.Start(pp2Exe_path);
                    } else {
                        MessageBox.Show(Resources.MergedDictionaries[Resources.MergedDictionaries.Count - 1]["lang_str_msg_NoPresenter"].ToString(),
                            Resources.MergedDictionaries[Resources.MergedDictionaries.Count - 1]["lang_str_msg_NoPresenter_caption"].ToString());
                    }
                    break;
                #endregion
                case MenuTool.record:
                    #region record
                    // Each record sub-command is a toggle on whiteBoardForm.now_recording_screen:
                    // when not recording it prepares a start, and when recording the same command
                    // stops.
                    if (sender != null && (string)sender == "recordFull") {
                        #region recordFull

                        if (!whiteBoardForm.now_recording_screen) {
                            // The capture rectangle is the full bounds of the screen the window
                            // opened on, in desktop coordinates, so Left and Top can be non-zero
                            // on a second monitor.
                            System.Drawing.Rectangle bounds = System.Windows.Forms.Screen.AllScreens[curr_openOnScreenNum].Bounds;
                            rec_rect = new System.Drawing.Rectangle(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
                            mainMenu.setRecordToolIcon(mainMenu.snapRecordPlate.recordFullBtn, UC_SingleCol_MainMenu.RecordingToolIcon.recording);
                            // If the prompt is already on the canvas the click does nothing, so
                            // repeated clicks during the prompt cannot start a second recording.
                            if (!this.wpfCanvas.Children.Contains(messagePrompt)) {
                                if (!IsLiveAction) {
                                    messagePrompt.msg1.Text = FindResource("lang_Recording_Prompt").ToString();
                                } else {
                                    messagePrompt.msg1.Text = FindResource("lang_liveBroadcastEntireScreen").ToString();
                                }
                                messagePrompt.Width = this.Width * 0.7;
                                // Centers the prompt at 70% of the window width, e.g. a 1000-wide
                                // window gives a 700-wide prompt at left 150.
                                Canvas.SetLeft(messagePrompt, (this.Width - messagePrompt.Width) / 2);
                                Canvas.SetTop(messagePrompt, (this.Height - messagePrompt.Height) / 2);
                                this.wpfCanvas.Children.Add(messagePrompt);
                                // The prompt hides itself after 2500 ms.
                                messagePrompt.enableAutoHide(2500);

                                if (!this.wpfCanvas.Children.Contains(recordTimer)) {
                                    Canvas.SetLeft(recordTimer, (this.Width - recordTimer.Width) / 2);
                                    Canvas.SetTop(recordTimer, 0d);

                                    recordTimer.timeLabel.Content = "00:00:00";
                                    this.wpfCanvas.Children.Add(recordTimer);
                                    // Recording is not started here; timeUpExe is set to
                                    // start_recordTimer, so the capture begins only when the
                                    // prompt's timeout delegate fires.
                                    messagePrompt.timeUpExe = new UC_MessagePrompt.deleTimeUp(start_recordTimer);
                                }
                            }
                        } else {
                            // Stopping removes the prompt and timer only if present, then finishes
                            // the recording.
                            mainMenu.setRecordToolIcon(mainMenu.snapRecordPlate.recordFullBtn, UC_SingleCol_MainMenu.RecordingToolIcon.not_recording);
                            if (this.wpfCanvas.Children.Contains(messagePrompt)) {
                                this.wpfCanvas.Children.Remove(messagePrompt);
                            }

                            if (this.wpfCanvas.Children.Contains(recordTimer)) {
                                recordTimer.stopCount();
                                this.wpfCanvas.Children.Remove(recordTimer);
                            }

                            start_stop_rec(false);
                        }
                        #endregion
                    } else if (sender != null && (string)sender == "recordArea") {
                        if (!whiteBoardForm.now_recording_screen) {
                            if (!this.wpfCanvas.Children.Contains(messagePrompt)) {
                                if (!IsLiveAction) {
                                    messagePrompt.msg1.Text = FindResource("lang_Select_Recording_Area_Prompt").ToString();
                                } else {
                                    messagePrompt.msg1.Text = FindResource("lang_liveBroadcastSelectedArea").ToString();
                                }
                                messagePrompt.Width = this.Width * 0.7;
                                Canvas.SetLeft(messagePrompt, (this.Width - messagePrompt.Width) / 2);
                                Canvas.SetTop(messagePrompt, (this.Height - messagePrompt.Height) / 2);
                                this.wpfCanvas.Children.Add(messagePrompt);
                                messagePrompt.enableAutoHide(2500);
                                // timeUpExe is cleared so this prompt's timeout cannot start a
                                // full-screen recording; the area recording is instead driven by
                                // the region selection started below.
                                messagePrompt.timeUpExe = null;

                                setToolVisibility(false);
                                Start_select_region(iwb.SELECT_REGION_STYLE_TYPE.RECORDING_AREA_TYPE);
                            }
                        } else {
                            mainMenu.setRecordToolIcon(mainMenu.snapRecordPlate.recordAreaBtn, UC_SingleCol_MainMenu.RecordingToolIcon.not_recording);
                            if (this.wpfCanvas.Children.Contains(messagePrompt)) {
                                this.wpfCanvas.Children.Remove(messagePrompt);
                            }

                            if (this.wpfCanvas.Children.Contains(recordTimer)) {
                                recordTimer.stopCount();
                                this.wpfCanvas.Children.Remove(recordTimer);
                            }

                            // recordingBound is only checked by the area and stopRecord branches
                            // and may be null.
                            if (recordingBound != null && this.wpfCanvas.Children.Contains(recordingBound)) {
                                this.wpfCanvas.Children.Remove(recordingBound);
                            }

                            start_stop_rec(false);
                        }
                    } else if (sender != null && (string)sender == "stopRecord") {
                        // stopRecord is the command used by videoGeneratorCallback; it passes null
                        // as the button and runs the same teardown as the area stop.
                        mainMenu.setRecordToolIcon(null, UC_SingleCol_MainMenu.RecordingToolIcon.not_recording);
                        if (this.wpfCanvas.Children.Contains(messagePrompt)) {
                            this.wpfCanvas.Children.Remove(messagePrompt);
                        }

                        if (this.wpfCanvas.Children.Contains(recordTimer)) {
                            recordTimer.stopCount();
                            this.wpfCanvas.Children.Remove(recordTimer);
                        }

                        if (recordingBound != null && this.wpfCanvas.Children.Contains(recordingBound)) {
                            this.wpfCanvas.Children.Remove(recordingBound);
                        }

                        start_stop_rec(false);
                    }
                    break;
                #endregion
                case MenuTool.undo:
                    #region undo
                    // The undo button follows the result of MenuUndoClick, and redo is enabled
                    // after every undo; the main menu and the color plate buttons are kept
                    // identical.
                    bool undoOK = whiteBoardForm.MenuUndoClick();

                    mainMenu.undoBtn.IsEnabled = undoOK;
                    mainMenu.redoBtn.IsEnabled = true;

                    mainColorPlate.undoBtn.IsEnabled = undoOK;
                    mainColorPlate.redoBtn.IsEnabled = true;

                    break;
                #endregion
                case MenuTool.redo:
                    #region redo
                    // Mirror of undo: redo follows MenuRedoClick's result and undo is always
                    // re-enabled.
                    bool redoOK = whiteBoardForm.MenuRedoClick();

                    mainMenu.undoBtn.IsEnabled = true;
                    mainMenu.redoBtn.IsEnabled = redoOK;

                    mainColorPlate.undoBtn.IsEnabled = true;
                    mainColorPlate.redoBtn.IsEnabled = redoOK;

                    break;
                #endregion
                case MenuTool.trashcan:
                    #region trashcan
                    //unlock target bitmap first
                    if (targetBmp != null) {
                        // The bitmap is frozen and the field dropped so it can be collected before
                        // clearing.
                        targetBmp.Freeze();
                        targetBmp = null;

                        // The collect, wait, collect sequence lets pending finalizers run and then
                        // reclaims what they released, all before MenuClearAll.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                    }

                    // After confirm all shape => clear all shape (isConfirmEvent = true)
                    whiteBoardForm.MenuClearAll(true);
                    break;
                #endregion
                case MenuTool.moveScroll:
                    #region moveScroll
                    // Scroll-drag mode hides all submenus and shows the zoom mover, which
                    // toolClick hides again at the start of every other tool click.
                    whiteBoardForm.MenuSetBrushMode(this.mainMenu.currentBrush);
                    hideSomeSubMenu(null);
                    SetMainWindowCursor(iwb.CURSOR_STATUS.SCROLL_DRAG);
                    //開啟手勢時、颱風選單指標顯示出來；關閉桌面時隱藏
                    whiteboardMenu.uc_zoommover.Visibility = Visibility.Visible;

                    break;
                    #endregion
            }
        }
        
        #endregion

        #region recording
 

        /// <summary>
        /// The generator may call this from another thread; Dispatcher.Invoke runs the stop and the
        /// message on the UI thread and blocks the caller until done.
        /// </summary>
        private void videoGeneratorCallback(string errStr) {
            this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(
               delegate {
                   this.toolClick(MenuTool.record, "stopRecord");

                   // For a live broadcast the message always asks for the RTMP address instead of
                   // showing errStr.
                   MessageBox.Show(mf_vg.isLive ? FindResource("lang_plz_enter_rtmp_address").ToString() : errStr);
               }));
        }

        /// <summary>
        /// Reads the bitrate from HKCU; the default 5000 is returned when the key is missing, and
        /// is written when the key exists but the value does not. Any exception, including a value
        /// that cannot convert to int, also yields 5000.
        /// </summary>
        private int getVideoRecordingRate() {
            int bitrate = 5000;
            try {
                using (RegistryKey RKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\DORMETRO\\Annotator", true))
                if (RKey != null) {
                    if (RKey.GetValue("VideoRecordingRate") != null) {
                        bitrate = Convert.ToInt32(RKey.GetValue("VideoRecordingRate"));
                    } else {
                        RKey.SetValue("VideoRecordingRate", 5000);
                    }
                }
            } catch (Exception) {
                bitrate = 5000;
            }

            return bitrate;
        }

        /// <summary>
        /// isStart false tears the recording down; true builds a new generator and capture source
        /// for rec_rect. toolClick reads now_recording_screen, which this method sets last in both
        /// directions, to decide start or stop.
        /// </summary>
        private void start_stop_rec(bool isStart = true) {

            if (!isStart) //stop and finish recording, save file
            {
                if (this.write_frame_timer != null) {
                    // The teardown order: stop the Win7 timer, release its GDI objects, close the
                    // generator, stop the native grabber, then save.
                    this.write_frame_timer.Stop();
                }
                if (this.hDest != IntPtr.Zero) { //the Win7 capture's DCs and bitmap, made again on the next first frame
                    // The original bitmap is selected back into the memory DC before the capture
                    // bitmap is deleted, then the DC is deleted and the desktop DC released.
                    SelectObject(this.hDest, this.hOldBmp);
                    DeleteObject(this.hBmp);
                    iwb.API.DeleteDC(this.hDest);
                    iwb.API.ReleaseDC(this.hDesk, this.hSrce);
                    this.hDest = IntPtr.Zero;
                }
                // Reset so the next Win7 recording's first tick recreates the DCs and bitmap for
                // its own rectangle.
                this.isRecordingFirstFrame = true;
                mf_vg.close_recording();

                try{
                    // Any exception from stopFrameGrabber is ignored so the save and state reset
                    // below still run.
                    stopFrameGrabber();
                }catch(Exception){
                }

                // Only file recordings are offered for saving; a live broadcast leaves no file to
                // keep.
                if (!mf_vg.isLive) {
                    Save_Video_To(whiteBoardForm.recording_screen_full_path_filename);

                }
                whiteBoardForm.now_recording_screen = false;

                //unlock bitmap
                live_render_frame_bitmap = null;

                return;
            }

            // Both capture paths aim for 30 frames per second, and the same rate is registered for
            // the SCREEN source below.
            int videofps = 30;

            int width = rec_rect.Width;
            int height = rec_rect.Height;
            if (!IsLiveAction) {
                // For a file recording the video size equals the captured rectangle.
                mf_vg = new VideoGenerator(rec_rect.Width, rec_rect.Height, videofps, getVideoRecordingRate());
                myNLog.Debug("new VideoGenerator " + rec_rect.Left.ToString() + " " + rec_rect.Top.ToString() + " " + rec_rect.Width.ToString() + " " + rec_rect.Height.ToString());
            } else {
                // For a live broadcast the size comes from the settings combo box: "1080p" gives
                // 1920x1080 and any other choice 1280x720; the captured frames are scaled to it
                // later by renderToLiveFrameSize.
                string[] bresolution = (((ComboBoxItem)(uc_Settings.broadcastResolution.SelectedItem)).Content.ToString() == "1080p" ? "1920x1080" : "1280x720").Split('x');

                width = int.Parse(bresolution[0]);
                height = int.Parse(bresolution[1]);

                mf_vg = new VideoGenerator(width, height, videofps, getVideoRecordingRate());
                myNLog.Debug("new VideoGenerator " + rec_rect.Left.ToString() + " " + rec_rect.Top.ToString() + " " + rec_rect.Width.ToString() + " " + rec_rect.Height.ToString());
                myNLog.Debug("new VideoGenerator live to  " + bresolution[0] + " " + bresolution[1]);
            }

            // The error callback is attached before the writer starts, so failures during
            // initialization reach videoGeneratorCallback.
            mf_vg.cb_errorOccurs = new errorOccurs(this.videoGeneratorCallback);

            if (IsLiveAction) {
                mf_vg.isLive = true;
                mf_vg.setRTMP(uc_Settings.getRTMPaddr());
            } else {
                mf_vg.isLive = false;
            }

            mf_vg.recordMsgDictionary = new Dictionary<image2videoSourceType, int>();
            mf_vg.recordMsgDictionary.Add(image2videoSourceType.SCREEN, videofps);
            
            var audioSource = iwbSetting.audio_selection_index.MyAudioSelect;
            mf_vg.setAudioSource(audioSource.ToString());

            // The name is a timestamp under a project subfolder of the Personal (Documents)
            // folder. The pattern yyyy-MM-dd_HHmmss is 17 characters, so with the extension the
            // file name is 21 characters, which Save_Video_To relies on.
            string output_filename = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\DORMETRO_" + ProjectInfo.prjName2 + "\\" + DateTime.Now.ToString("yyyy-MM-dd_HHmmss");
            // Video larger than 1920 wide or 1080 high goes to .wmv, e.g. 2560x1440; live sizes
            // are at most 1920x1080, so live output is always .mp4.
            if (mf_vg.videoWidth > 1920 ||
                mf_vg.videoHeight > 1080) {
                output_filename += ".wmv";
            } else {
                output_filename += ".mp4";
            }

            whiteBoardForm.recording_screen_full_path_filename = output_filename;

            mf_vg.InitializeSinkWriter_thread(output_filename);

            // The frame bitmap always matches rec_rect, including for live broadcast, where it is
            // the source that gets scaled.
            if (this.write_frame_bitmap != null) this.write_frame_bitmap.Dispose();
            this.write_frame_bitmap = new System.Drawing.Bitmap(rec_rect.Width, rec_rect.Height);

            // Windows version 6.1 uses the BitBlt timer; the interval is 1000 / 30 = 33 ms by
            // integer division. Every other version uses the native partial-screen grabber.
            if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1) {
                this.write_frame_timer = new DispatcherTimer();
                this.write_frame_timer.Interval = new TimeSpan(0, 0, 0, 0, 1000 / videofps);
                this.write_frame_timer.Tick += Write_frame_timer_Tick;

                this.write_frame_timer.Start();
            
            } else {

                myNLog.Debug("createpartialframegrabber " + rec_rect.Left.ToString() + " " + rec_rect.Top.ToString() + " " + rec_rect.Width.ToString() + " " + rec_rect.Height.ToString());
                createpartialframegrabber(rec_rect.Left, rec_rect.Top, rec_rect.Width, rec_rect.Height);
                myNLog.Debug("new NewScreenFrameCallback");
                // The callback delegate is stored in a field so it stays reachable from the window
                // while the native grabber holds it.
                this.CallBackFun = DoNewScreenFrameCallback;
                myNLog.Debug("SetCallBack(CallBackFun)");
                SetCallBack(this.CallBackFun);
                myNLog.Debug("SetCallBack(CallBackFun) finish");
            
            }
            whiteBoardForm.now_recording_screen = true;
        }

        /// <summary>
        /// Invoked per frame by the native grabber with size bytes at memPtr. The bytes are copied
        /// straight into write_frame_bitmap's 32-bit buffer, so size must not exceed width × height
        /// × 4 of rec_rect.
        /// </summary>
        public void DoNewScreenFrameCallback(System.IntPtr memPtr, int size) {
            // rec_rect is copied once so the cursor offset for this frame uses one consistent
            // rectangle.
            System.Drawing.Rectangle rec_rect = this.rec_rect;

            try {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(this.write_frame_bitmap)) {
                    try {
                        this.bitmapdata = this.write_frame_bitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, this.write_frame_bitmap.Size), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                        CopyMemory(this.bitmapdata.Scan0, memPtr, size);
                        this.write_frame_bitmap.UnlockBits(this.bitmapdata);
                    } catch (Exception) { }

                    #region To draw cursor on recording screen

                    // The cursor is painted onto the frame. CopyIcon and GetIconInfo only supply
                    // the hotspot; the mask and color bitmaps GetIconInfo creates are deleted here
                    // because the caller owns them.
                    CURSORINFO cursorInfo;
                    cursorInfo.cbSize = Marshal.SizeOf(typeof(CURSORINFO));
                    if (GetCursorInfo(out cursorInfo)) {
                        if (cursorInfo.flags == CURSOR_SHOWING) {
                            int xHotSpot = 0;
                            int yHotSpot = 0;

                            IntPtr hScreenCursor = CopyIcon(cursorInfo.hCursor);
                            if (hScreenCursor != IntPtr.Zero) {
                                ICONINFO infoCursor = new ICONINFO();
                                if (GetIconInfo(hScreenCursor, out infoCursor)) {
                                    // Mouse pointer corrected to fit what is seen on your desktop 用于校正鼠标图标熱點
                                    xHotSpot = infoCursor.xHotspot;
                                    yHotSpot = infoCursor.yHotspot;
                                    if (infoCursor.hbmMask != IntPtr.Zero) {
                                        DeleteObject(infoCursor.hbmMask);
                                    }

                                    if (infoCursor.hbmColor != IntPtr.Zero) {
                                        DeleteObject(infoCursor.hbmColor);
                                    }
                                }
                            }
                            DestroyIcon(hScreenCursor);

                            var dst_hdc = graphics.GetHdc();
                            // Draws the live cursor handle at its position relative to the capture
                            // rectangle minus the hotspot, e.g. cursor (900,500), rectangle left
                            // 800 top 400, hotspot (10,10) gives (90,90); flag 3 is DI_NORMAL.
                            DrawIconEx(dst_hdc, cursorInfo.ptScreenPos.x - rec_rect.Left - xHotSpot, cursorInfo.ptScreenPos.y - rec_rect.Top - yHotSpot,
                                cursorInfo.hCursor, 0, 0, 0, IntPtr.Zero, 3);
                            graphics.ReleaseHdc();
                        }
                    }
                    #endregion
                }

                // Rotate180FlipX is the same as a vertical flip, so the rows reach WriteFrame
                // upside down.
                this.write_frame_bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);

                if (!IsLiveAction) {
                    // The buffer is locked as premultiplied ARGB for the writer, though the
                    // grabber bytes were copied in as 32bpp RGB.
                    this.bitmapdata = this.write_frame_bitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, this.write_frame_bitmap.Size), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    this.mf_vg.WriteFrame(this.bitmapdata.Scan0);
                    this.write_frame_bitmap.UnlockBits(this.bitmapdata);
                     
                } else {
                    // Live frames are first fitted into live_render_frame_bitmap at the broadcast
                    // size, and that bitmap's buffer is written instead.
                    this.renderToLiveFrameSize(this.write_frame_bitmap);

                    this.bitmapdata = this.live_render_frame_bitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, this.live_render_frame_bitmap.Size), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    mf_vg.WriteFrame(this.bitmapdata.Scan0);
                    this.live_render_frame_bitmap.UnlockBits(this.bitmapdata);
                }

            } catch (Exception) { }
        }

        //render image to live resolution setting.
        private void renderToLiveFrameSize(System.Drawing.Bitmap src_bitmap) {
            // The target bitmap is reallocated only when missing or when the generator's size
            // differs, so it is reused across frames.
            if (live_render_frame_bitmap == null ||
                live_render_frame_bitmap.Width != mf_vg.videoWidth ||
                live_render_frame_bitmap.Height != mf_vg.videoHeight) {
                    live_render_frame_bitmap = new System.Drawing.Bitmap(mf_vg.videoWidth, mf_vg.videoHeight);
            }

            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(this.live_render_frame_bitmap)) {

                var src_ratio = (float)src_bitmap.Width / (float)src_bitmap.Height;
                var dst_ratio = (float)this.live_render_frame_bitmap.Width / (float)this.live_render_frame_bitmap.Height;
                System.Drawing.Rectangle rectDest = new System.Drawing.Rectangle();
                System.Drawing.Rectangle rectSource = new System.Drawing.Rectangle(0, 0, src_bitmap.Width, src_bitmap.Height);

                // Fits the source inside the target, keeping its aspect ratio and centering it. A
                // wider target scales by height: 1280x1024 into 1920x1080 scales by 1080/1024,
                // giving width 1350 at x 285.
                if (dst_ratio > src_ratio) {

                    float ratio_y = (float)this.live_render_frame_bitmap.Height / (float)src_bitmap.Height;
                    float new_width = src_bitmap.Width * ratio_y;

                    float x = (this.live_render_frame_bitmap.Width - new_width) / 2;

                    rectDest = new System.Drawing.Rectangle((int)x, 0, (int)new_width, this.live_render_frame_bitmap.Height);

                } else {

                    // A narrower target scales by width: 2560x1080 into 1280x720 scales by 0.5,
                    // giving height 540 at y 90.
                    float ratio_x = (float)this.live_render_frame_bitmap.Width / (float)src_bitmap.Width;
                    float new_height = src_bitmap.Height * ratio_x;

                    float y = (this.live_render_frame_bitmap.Height - new_height) / 2;

                    rectDest = new System.Drawing.Rectangle(0, (int)y, this.live_render_frame_bitmap.Width, (int)new_height);

                }


                graphics.DrawImage(src_bitmap, rectDest, rectSource, System.Drawing.GraphicsUnit.Pixel);
                graphics.Flush();

            }
        }
        // capture for win7
        private void Write_frame_timer_Tick(object sender, EventArgs e) {
            System.Drawing.Rectangle rec_rect = this.rec_rect;
            System.Drawing.Bitmap Image;


            try {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(this.write_frame_bitmap)) {
                    if (this.isRecordingFirstFrame) {
                        this.isRecordingFirstFrame = false;

                        this.hDesk = GetDesktopWindow();
                        this.hSrce = GetWindowDC(this.hDesk);
                        this.hDest = CreateCompatibleDC(this.hSrce);

                        this.hBmp = CreateCompatibleBitmap(this.hSrce, rec_rect.Width, rec_rect.Height);
                        this.hOldBmp = SelectObject(this.hDest, this.hBmp);
                    }

                    // CAPTUREBLT makes the copy include layered windows along with the rest of the
                    // desktop area.
                    BitBlt(this.hDest, 0, 0, rec_rect.Width, rec_rect.Height, this.hSrce, rec_rect.Left, rec_rect.Top, (System.Drawing.CopyPixelOperation)(TernaryRasterOperations.SRCCOPY | TernaryRasterOperations.CAPTUREBLT));

                    // FromHbitmap makes a separate managed bitmap, which is drawn into the frame
                    // and disposed on each tick while the GDI bitmap is kept.
                    Image = System.Drawing.Image.FromHbitmap(this.hBmp);
                    graphics.DrawImage(Image, new System.Drawing.Point(0, 0));
                    Image.Dispose();

                    #region To draw cursor on recording screen

                    CURSORINFO cursorInfo;
                    cursorInfo.cbSize = Marshal.SizeOf(typeof(CURSORINFO));
                    if (GetCursorInfo(out cursorInfo)) {
                        if (cursorInfo.flags == CURSOR_SHOWING) {
                            int xHotSpot = 0;
                            int yHotSpot = 0;

                            IntPtr hScreenCursor = CopyIcon(cursorInfo.hCursor);
                            if (hScreenCursor != IntPtr.Zero) {
                                ICONINFO infoCursor = new ICONINFO();
                                if (GetIconInfo(hScreenCursor, out infoCursor)) {
                                    // Mouse pointer corrected to fit what is seen on your desktop 用于校正鼠标图标熱點
                                    xHotSpot = infoCursor.xHotspot;
                                    yHotSpot = infoCursor.yHotspot;
                                    if (infoCursor.hbmMask != IntPtr.Zero) {
                                        DeleteObject(infoCursor.hbmMask);
                                    }

                                    if (infoCursor.hbmColor != IntPtr.Zero) {
                                        DeleteObject(infoCursor.hbmColor);
                                    }
                                }
                            }
                            DestroyIcon(hScreenCursor);

                            var dst_hdc = graphics.GetHdc();
                            DrawIconEx(dst_hdc, cursorInfo.ptScreenPos.x - rec_rect.Left - xHotSpot, cursorInfo.ptScreenPos.y - rec_rect.Top - yHotSpot,
                                cursorInfo.hCursor, 0, 0, 0, IntPtr.Zero, 3);
                            graphics.ReleaseHdc();
                        }
                    }
                    #endregion
                }

                this.write_frame_bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);

                if (!IsLiveAction) {
                    this.bitmapdata = this.write_frame_bitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, this.write_frame_bitmap.Size), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    this.mf_vg.WriteFrame(this.bitmapdata.Scan0);
                    this.write_frame_bitmap.UnlockBits(this.bitmapdata);
                } else {
                    this.renderToLiveFrameSize(this.write_frame_bitmap);

                    this.bitmapdata = this.live_render_frame_bitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, this.live_render_frame_bitmap.Size), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    mf_vg.WriteFrame(this.bitmapdata.Scan0);
                    this.live_render_frame_bitmap.UnlockBits(this.bitmapdata);
                }
            } catch (Exception) { }

        }

        private void Save_Video_To(string src) {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.ValidateNames = true;
            sfd.CheckPathExists = true;
            // The filter follows the temporary file's last three characters, wmv or otherwise mp4.
            if (src.Substring(src.Length - 3, 3) == "wmv") {
                sfd.Filter = "WMV file (*.wmv)|*.wmv";
            } else {
                sfd.Filter = "MP4 file (*.mp4)|*.mp4";
            }

            try {
                // The last chosen folder is kept under HKCU in a key named from
                // ProjectInfo.prjName; the Desktop is used when the value is missing, the folder
                // no longer exists or checking it throws.
                string regPath = @"HKEY_CURRENT_USER\SOFTWARE\DORMETRO\" + ProjectInfo.prjName;

                object objectPath = Microsoft.Win32.Registry.GetValue(regPath, "userPreviousSelectedFolder", null);

                string rootPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);

                string specifiedFolder;
                if (objectPath == null) {
                    specifiedFolder = rootPath;
                } else {
                    specifiedFolder = objectPath.ToString();

                    try {

                        if (!System.IO.Directory.Exists(specifiedFolder)) {
                            specifiedFolder = rootPath;
                        }

                    } catch (Exception) {
                        specifiedFolder = rootPath;
                    }
                }
                sfd.InitialDirectory = specifiedFolder;
                // The suggested name is the last 21 characters of src, the timestamp name with its
                // extension.
                sfd.FileName = src.Substring(src.Length - 21, 21);

                if (sfd.ShowDialog() == true) {
                    // the dialog has asked before replacing an existing file
                    if (File.Exists(sfd.FileName) && !string.Equals(Path.GetFullPath(sfd.FileName), Path.GetFullPath(src), StringComparison.OrdinalIgnoreCase)) File.Delete(sfd.FileName);
                    File.Move(src, sfd.FileName);
                    Microsoft.Win32.Registry.SetValue(regPath, "userPreviousSelectedFolder", System.IO.Path.GetDirectoryName(sfd.FileName));

                } else {
                    // Cancelling the dialog deletes the temporary recording.
                    File.Delete(src);
                    
                }
            } catch (Exception ex) {
                // Any failure is shown with the temporary path, and the file stays where it was
                // recorded.
                MessageBox.Show(ex.Message + "\n" + src);
            }
        }

        private void start_recordTimer() {
            // The recording is started before the on-screen counter so the counter does not run
            // ahead of the video.
            start_stop_rec(true);
            recordTimer.startCount();
        }
        #endregion

    }

    
}
