/*
 * Handles the four context-menu commands that set an item on the design surface to 0, 90, 180 or
 * 270 degrees. Each handler walks from the clicked menu item up to the ContextMenu's
 * PlacementTarget. It sorts that element by its type and a substring of its Name, and from that
 * picks the element whose LayoutTransform is replaced: the target itself, its parent Grid, or a
 * RichTextBox nested inside it. When the turn flips the item between lying flat and standing
 * upright, the enclosing ContentControl's size is swapped, or its fixed side is moved, so the
 * frame follows the content. Each applied change is pushed to CommandStack with the old and new
 * angle; if an existing RotateTransform already holds the requested angle, the handler returns
 * without recording anything.
 */
using Microsoft.SqlServer.Server;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;
using System.Drawing.Imaging;
using System.Printing;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.GZip;
using NPOI.XWPF.UserModel;
using System.Xaml;

namespace RenviRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {



        #region 右键菜单相关

        /// <summary>
        /// 正常
        /// </summary>
        private void cm_rotate0_Click(object sender, RoutedEventArgs e)
        {
            // Stays 0 when the element has no RotateTransform (no transform, or one of another
            // type). In that case the early-return check is skipped, so this handler still
            // installs a new 0° transform and records an undo step from 0 to 0.
            double oldangle = 0;
            // The clicked item must sit in a submenu: its parent is a MenuItem whose parent is the
            // ContextMenu. PlacementTarget is the element the menu was opened on. Any other
            // nesting turns one of these casts into null.
            FrameworkElement target = (((e.Source as MenuItem).Parent as MenuItem).Parent as ContextMenu).PlacementTarget as FrameworkElement;
            // Bar images and their "txBar" captions are not turned themselves; their parent Grid
            // is rotated instead, so everything inside that Grid turns as a unit.
            if ((target is System.Windows.Controls.Image && target.Name.Contains("bar")) || (target is TextBlock && target.Name.Contains("txBar")))
            {
                Grid pv = target.Parent as Grid;
                if (pv != null)
                {
                    // Only a RotateTransform is read. Any other LayoutTransform is treated as
                    // angle 0 and is discarded by the assignment below.
                    RotateTransform rt = pv.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        // The cast truncates toward zero. For example, 0.6 becomes 0 and counts as
                        // already upright, so the handler leaves before anything changes or is
                        // recorded.
                        if ((int)oldangle == 0) return;
                    }
                    // A new transform object is assigned rather than editing rt.Angle, which also
                    // covers the case where rt was null.
                    RotateTransform rtNew = new RotateTransform(0);
                    pv.LayoutTransform = rtNew;

                    // The ContentControl around the rotated Grid is the frame on the canvas. Its
                    // size has to match the turned content, or the content is clipped or padded.
                    var cc = pv.Parent as ContentControl;
                    if (cc != null)
                    {
                        // Only an old angle of exactly 90 or 270 after truncation counts as
                        // upright. An angle such as 45 falls to default and keeps the frame size
                        // unchanged.
                        int oldangle_v = (int)oldangle;
                        switch (oldangle_v)
                        {
                            case 90:
                            case 270:
                                // ActualWidth and ActualHeight still hold the last layout's
                                // values, because the new LayoutTransform is applied on the next
                                // layout pass. For example, a frame 50 wide and 200 tall at 90°
                                // becomes Height 50 and Width 200.
                                cc.Height = cc.ActualWidth;
                                cc.Width = cc.ActualHeight;
                                break;
                            default:
                                break;
                        }
                    }

                    // The undo entry names the Grid, because that is the element whose
                    // LayoutTransform changed, together with the angle it had and the angle it now
                    // has.
                    CommandStack.AddUndo(pv, CommandTypes.Rotate, oldangle, 0);
                }
            }
            else if (target is DockPanel)
            {
                RichTextBox r = null;
                DockPanel pv = target as DockPanel;
                // The DockPanel's first child is expected to be the text box. If it is something
                // else, r is null and the click does nothing. This branch rotates the RichTextBox
                // without touching any frame size.
                r = pv.Children[0] as RichTextBox;
                if (r != null)
                {
                    RotateTransform rt = r.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        if ((int)oldangle == 0) return;
                    }
                    RotateTransform rtNew = new RotateTransform(0);
                    r.LayoutTransform = rtNew;
                    CommandStack.AddUndo(r, CommandTypes.Rotate, oldangle, 0);
                }
            }
            else if ((target is System.Windows.Controls.RichTextBox) || (target is System.Windows.Controls.Grid && target.Name.Contains("gridText")))
            {
                // The text box is reached either directly or through a "gridText" Grid whose first
                // child holds it.
                RichTextBox r = null;
                if (target is System.Windows.Controls.RichTextBox)
                {
                    r = target as RichTextBox;
                }
                else if (target is System.Windows.Controls.Grid)
                {
                    Grid p = target as Grid;
                    r = p.Children[0] as RichTextBox;
                }
                if (r != null)
                {
                    // Walks RichTextBox → Grid → ContentControl to reach the frame whose fixed
                    // side is moved.
                    Grid gg = r.Parent as Grid;
                    if (gg != null)
                    {
                        ContentControl ccc = gg.Parent as ContentControl;
                        if (ccc != null)
                        {
                            // Going flat: a fixed Height left by an upright turn becomes the
                            // Width, and Height goes back to NaN so the frame sizes it from
                            // content. For example, Height 120 becomes Width 120. This runs before
                            // the angle check, so it also happens when the box is already at 0.
                            if (!double.IsNaN(ccc.Height))
                            {
                                ccc.Width = ccc.Height;
                                ccc.Height = double.NaN;
                            }
                        }
                    }
                    // Same angle test as above, but on the RichTextBox's own transform rather than
                    // on the frame.
                    RotateTransform rt = r.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        if ((int)oldangle == 0) return;
                    }
                    RotateTransform rtNew = new RotateTransform(0);
                    r.LayoutTransform = rtNew;
                    // The undo entry holds the RichTextBox, not the Grid or frame, because only
                    // its transform was replaced.
                    CommandStack.AddUndo(r, CommandTypes.Rotate, oldangle, 0);
                }
            }
            else if (target is System.Windows.Controls.ContentControl && target.Name.Contains("dp"))//判断是否是扩展链接
            {
                // A ContentControl whose name contains "dp" wraps a Grid whose first child is a
                // RichTextBox. That box is rotated and the ContentControl's size is left as it is.
                ContentControl cc = target as ContentControl;
                if (cc != null)
                {
                    Grid gg = cc.Content as Grid;
                    if (gg != null)
                    {
                        RichTextBox r = gg.Children[0] as RichTextBox;
                        if (r != null)
                        {
                            RotateTransform rt = r.LayoutTransform as RotateTransform;
                            if (rt != null)
                            {
                                oldangle = rt.Angle;
                                if ((int)oldangle == 0) return;
                            }
                            RotateTransform rtNew = new RotateTransform(0);
                            r.LayoutTransform = rtNew;
                            CommandStack.AddUndo(r, CommandTypes.Rotate, oldangle, 0);
                        }
                    }
                }
            }
            else if (target is System.Windows.Controls.Grid && (target.Name.Contains(ControlNameEnum.shape.ToString()) || target.Name.Contains(ControlNameEnum.line.ToString())))
            {
                // Shape and line containers are matched by the names of ControlNameEnum values.
                // The Grid itself is rotated, and its parent frame is swapped as in the bar case.
                Grid g = target as Grid;
                if (g != null)
                {
                    RotateTransform rt = g.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        if ((int)oldangle == 0) return;
                    }
                    RotateTransform rtNew = new RotateTransform(0);
                    g.LayoutTransform = rtNew;

                    // The same flat/upright swap as the bar branch, applied to the shape's
                    // enclosing ContentControl.
                    var cc = g.Parent as ContentControl;
                    if (cc != null)
                    {
                        int oldangle_v = (int)oldangle;
                        switch (oldangle_v)
                        {
                            case 90:
                            case 270:
                                cc.Height = cc.ActualWidth;
                                cc.Width = cc.ActualHeight;
                                break;
                            default:
                                break;
                        }
                    }

                    CommandStack.AddUndo(g, CommandTypes.Rotate, oldangle, 0);
                }
            }
            else if (target is System.Windows.Shapes.Ellipse && target.Name.Contains(ControlNameEnum.shape.ToString()))//迁移过来的五角星是在Ellipse下
            {
                // For an Ellipse, the rotation goes to its parent Grid, so anything drawn
                // alongside it in that Grid turns too.
                Grid pv = target.Parent as Grid;
                if (pv != null)
                {
                    RotateTransform rt = pv.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        if ((int)oldangle == 0) return;
                    }
                    RotateTransform rtNew = new RotateTransform(0);
                    pv.LayoutTransform = rtNew;

                    // The frame swap again reads ActualWidth and ActualHeight from before the new
                    // transform is laid out.
                    var cc = pv.Parent as ContentControl;
                    if (cc != null)
                    {
                        int oldangle_v = (int)oldangle;
                        switch (oldangle_v)
                        {
                            case 90:
                            case 270:
                                cc.Height = cc.ActualWidth;
                                cc.Width = cc.ActualHeight;
                                break;
                            default:
                                break;
                        }
                    }

                    CommandStack.AddUndo(pv, CommandTypes.Rotate, oldangle, 0);
                }
            }
            else
            {
                // Any element not matched above, such as an Image whose name lacks "bar", turns
                // its own LayoutTransform. No frame is resized here.
                RotateTransform rt = target.LayoutTransform as RotateTransform;
                if (rt != null)
                {
                    oldangle = rt.Angle;
                    if ((int)oldangle == 0) return;
                }
                RotateTransform rtNew = new RotateTransform(0);
                target.LayoutTransform = rtNew;
                // The target itself goes on the undo stack in this fallback case.
                CommandStack.AddUndo(target, CommandTypes.Rotate, oldangle, 0);
            }
        }


        /// <summary>
        /// 旋转90
        /// </summary>
        private void cm_rotate90_Click(object sender, RoutedEventArgs e)
        {
            // Same structure as the 0° handler with 90 as the goal. With no existing
            // RotateTransform, oldangle stays 0, the check below cannot match, and the 0 case of
            // the swap switch applies.
            double oldangle = 0;
            // Relies on the same submenu-in-ContextMenu nesting to find the element the menu was
            // opened on.
            FrameworkElement target = (((e.Source as MenuItem).Parent as MenuItem).Parent as ContextMenu).PlacementTarget as FrameworkElement;
            if ((target is System.Windows.Controls.Image && target.Name.Contains("bar")) || (target is TextBlock && target.Name.Contains("txBar")))
            {
                Grid pv = target.Parent as Grid;
                if (pv != null)
                {
                    RotateTransform rt = pv.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        // Truncation means 90.7 also counts as already at 90 and returns early,
                        // while 89.9 becomes 89 and is rotated to 90.
                        if ((int)oldangle == 90) return;
                    }
                    // Setting exactly 90 also snaps any odd earlier angle to the right angle.
                    RotateTransform rtNew = new RotateTransform(90);
                    pv.LayoutTransform = rtNew;

                    var cc = pv.Parent as ContentControl;
                    if (cc != null)
                    {
                        int oldangle_v = (int)oldangle;
                        // Swap only when coming from a flat angle (0 or 180). For example, a frame
                        // laid out 200 wide and 50 tall at 0° becomes Height 200 and Width 50 to
                        // fit the upright content. From 270 it is already upright and keeps its
                        // size.
                        switch (oldangle_v)
                        {
                            case 0:
                            case 180:
                                cc.Height = cc.ActualWidth;
                                cc.Width = cc.ActualHeight;
                                break;
                            default:
                                break;
                        }
                    }

                    // Records the old angle, which may be 0 because none was set, together with
                    // 90.
                    CommandStack.AddUndo(pv, CommandTypes.Rotate, oldangle, 90);
                }
            }
            else if (target is DockPanel)
            {
                RichTextBox r = null;
                DockPanel pv = target as DockPanel;
                // As in the other handlers, only the DockPanel's first child is considered, and no
                // frame is adjusted.
                r = pv.Children[0] as RichTextBox;
                if (r != null)
                {
                    RotateTransform rt = r.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        if ((int)oldangle == 90) return;
                    }
                    RotateTransform rtNew = new RotateTransform(90);
                    r.LayoutTransform = rtNew;
                    CommandStack.AddUndo(r, CommandTypes.Rotate, oldangle, 90);
                }
            }
            else if ((target is System.Windows.Controls.RichTextBox) || (target is System.Windows.Controls.Grid && target.Name.Contains("gridText")))
            {
                RichTextBox r = null;
                if (target is System.Windows.Controls.RichTextBox)
                {
                    r = target as RichTextBox;
                }
                else if (target is System.Windows.Controls.Grid)
                {
                    Grid p = target as Grid;
                    r = p.Children[0] as RichTextBox;
                }
                if (r != null)
                {
                    Grid gg = r.Parent as Grid;
                    if (gg != null)
                    {
                        ContentControl ccc = gg.Parent as ContentControl;
                        if (ccc != null)
                        {
                            // Going upright: a fixed Width moves to Height, and Width becomes NaN
                            // so the frame's width follows the turned text. For example, Width 120
                            // becomes Height 120. This is the mirror of the 0° and 180° handlers,
                            // and it also runs before the angle check.
                            if (!double.IsNaN(ccc.Width))
                            {
                                ccc.Height = ccc.Width;
                                ccc.Width = double.NaN;
                            }
                        }
                    }

                    // The angle check comes after the frame adjustment, so a return here still
                    // leaves the moved size in place.
                    RotateTransform rt = r.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        if ((int)oldangle == 90) return;
                    }
                    RotateTransform rtNew = new RotateTransform(90);
                    r.LayoutTransform = rtNew;
                    // Undo targets the RichTextBox whose transform was swapped.
                    CommandStack.AddUndo(r, CommandTypes.Rotate, oldangle, 90);
                }
            }
            else if (target is System.Windows.Controls.ContentControl && target.Name.Contains("dp"))//判断是否是扩展链接
            {
                ContentControl cc = target as ContentControl;
                if (cc != null)
                {
                    Grid gg = cc.Content as Grid;
                    if (gg != null)
                    {
                        // First child of the content Grid; a non-RichTextBox child makes this
                        // branch a no-op.
                        RichTextBox r = gg.Children[0] as RichTextBox;
                        if (r != null)
                        {
                            RotateTransform rt = r.LayoutTransform as RotateTransform;
                            if (rt != null)
                            {
                                oldangle = rt.Angle;
                                if ((int)oldangle == 90) return;
                            }
                            RotateTransform rtNew = new RotateTransform(90);
                            r.LayoutTransform = rtNew;
                            CommandStack.AddUndo(r, CommandTypes.Rotate, oldangle, 90);
                        }
                    }
                }
            }
            else if (target is System.Windows.Controls.Grid && (target.Name.Contains(ControlNameEnum.shape.ToString()) || target.Name.Contains(ControlNameEnum.line.ToString())))
            {
                Grid g = target as Grid;
                if (g != null)
                {
                    RotateTransform rt = g.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        // Same truncating comparison as the other branches, applied to the shape
                        // Grid's own transform.
                        if ((int)oldangle == 90) return;
                    }
                    RotateTransform rtNew = new RotateTransform(90);
                    g.LayoutTransform = rtNew;

                    var cc = g.Parent as ContentControl;
                    if (cc != null)
                    {
                        // Flat-to-upright test on the shape's frame. An old angle of 270 or an odd
                        // value skips the swap.
                        int oldangle_v = (int)oldangle;
                        switch (oldangle_v)
                        {
                            case 0:
                            case 180:
                                // Width and height trade places using the pre-rotation layout
                                // sizes.
                                cc.Height = cc.ActualWidth;
                                cc.Width = cc.ActualHeight;
                                break;
                            default:
                                break;
                        }
                    }

                    CommandStack.AddUndo(g, CommandTypes.Rotate, oldangle, 90);
                }
            }
            else if (target is System.Windows.Shapes.Ellipse && target.Name.Contains(ControlNameEnum.shape.ToString()))//五角星
            {
                // The Ellipse branch rotates its parent Grid and resizes that Grid's
                // ContentControl, just like the bar branch.
                Grid pv = target.Parent as Grid;
                if (pv != null)
                {
                    RotateTransform rt = pv.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        if ((int)oldangle == 90) return;
                    }
                    RotateTransform rtNew = new RotateTransform(90);
                    pv.LayoutTransform = rtNew;

                    var cc = pv.Parent as ContentControl;
                    if (cc != null)
                    {
                        // The swap depends on the truncated old angle. 0 and 180 need it, while 90
                        // never reaches here because of the early return.
                        int oldangle_v = (int)oldangle;
                        switch (oldangle_v)
                        {
                            case 0:
                            case 180:
                                cc.Height = cc.ActualWidth;
                                cc.Width = cc.ActualHeight;
                                break;
                            default:
                                break;
                        }
                    }

                    CommandStack.AddUndo(pv, CommandTypes.Rotate, oldangle, 90);
                }
            }
            else
            {
                // Fallback for unmatched elements: the element turns in place and nothing around
                // it is resized.
                RotateTransform rt = target.LayoutTransform as RotateTransform;
                if (rt != null)
                {
                    oldangle = rt.Angle;
                    if ((int)oldangle == 90) return;
                }
                RotateTransform rtNew = new RotateTransform(90);
                target.LayoutTransform = rtNew;
                CommandStack.AddUndo(target, CommandTypes.Rotate, oldangle, 90);
            }
        }


        /// <summary>
        /// 旋转180
        /// </summary>
        private void cm_rotate180_Click(object sender, RoutedEventArgs e)
        {
            // The 180° handler mirrors the 0° one for sizing, since both end flat. Only an old
            // angle of 90 or 270 triggers the frame swap.
            double oldangle = 0;
            // Same route from the clicked submenu item to the ContextMenu's PlacementTarget.
            FrameworkElement target = (((e.Source as MenuItem).Parent as MenuItem).Parent as ContextMenu).PlacementTarget as FrameworkElement;
            if ((target is System.Windows.Controls.Image && target.Name.Contains("bar")) || (target is TextBlock && target.Name.Contains("txBar")))
            {
                Grid pv = target.Parent as Grid;
                if (pv != null)
                {
                    RotateTransform rt = pv.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        // Leaves when the existing RotateTransform truncates to 180, so repeated
                        // clicks add no undo entries.
                        if ((int)oldangle == 180) return;
                    }
                    RotateTransform rtNew = new RotateTransform(180);
                    pv.LayoutTransform = rtNew;

                    var cc = pv.Parent as ContentControl;
                    if (cc != null)
                    {
                        int oldangle_v = (int)oldangle;
                        // Coming from upright needs a swap. Coming from 0 does not, because a half
                        // turn keeps the same width and height.
                        switch (oldangle_v)
                        {
                            case 90:
                            case 270:
                                // For example, a frame 50 by 200 at 90° becomes 200 by 50 after
                                // turning to 180.
                                cc.Height = cc.ActualWidth;
                                cc.Width = cc.ActualHeight;
                                break;
                            default:
                                break;
                        }
                    }

                    // The undo entry records the transition, for example 90 → 180, on the bar's
                    // Grid.
                    CommandStack.AddUndo(pv, CommandTypes.Rotate, oldangle, 180);
                }
            }
            else if (target is DockPanel)
            {
                RichTextBox r = null;
                DockPanel pv = target as DockPanel;
                // Same first-child lookup as the other handlers; the DockPanel case never resizes
                // a frame.
                r = pv.Children[0] as RichTextBox;
                if (r != null)
                {
                    RotateTransform rt = r.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        if ((int)oldangle == 180) return;
                    }
                    RotateTransform rtNew = new RotateTransform(180);
                    r.LayoutTransform = rtNew;
                    CommandStack.AddUndo(r, CommandTypes.Rotate, oldangle, 180);
                }
            }
            else if ((target is System.Windows.Controls.RichTextBox) || (target is System.Windows.Controls.Grid && target.Name.Contains("gridText")))
            {
                RichTextBox r = null;
                if (target is System.Windows.Controls.RichTextBox)
                {
                    r = target as RichTextBox;
                }
                else if (target is System.Windows.Controls.Grid)
                {
                    Grid p = target as Grid;
                    r = p.Children[0] as RichTextBox;
                }
                if (r != null)
                {

                    Grid gg = r.Parent as Grid;
                    if (gg != null)
                    {
                        ContentControl ccc = gg.Parent as ContentControl;
                        if (ccc != null)
                        {
                            // Going flat again: the fixed Height from an upright turn is moved to
                            // Width, and Height is cleared to NaN. A frame whose Height is already
                            // NaN is left as it is.
                            if (!double.IsNaN(ccc.Height))
                            {
                                ccc.Width = ccc.Height;
                                ccc.Height = double.NaN;
                            }
                        }
                    }

                    // The angle check on the text box follows the frame adjustment.
                    RotateTransform rt = r.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        if ((int)oldangle == 180) return;
                    }
                    RotateTransform rtNew = new RotateTransform(180);
                    r.LayoutTransform = rtNew;
                    // Undo targets the RichTextBox.
                    CommandStack.AddUndo(r, CommandTypes.Rotate, oldangle, 180);
                }
            }
            else if (target is System.Windows.Controls.ContentControl && target.Name.Contains("dp"))//判断是否是扩展链接
            {
                ContentControl cc = target as ContentControl;
                if (cc != null)
                {
                    Grid gg = cc.Content as Grid;
                    if (gg != null)
                    {
                        // The extension-link text box is rotated inside its frame with no size
                        // change.
                        RichTextBox r = gg.Children[0] as RichTextBox;
                        if (r != null)
                        {
                            RotateTransform rt = r.LayoutTransform as RotateTransform;
                            if (rt != null)
                            {
                                oldangle = rt.Angle;
                                if ((int)oldangle == 180) return;
                            }
                            RotateTransform rtNew = new RotateTransform(180);
                            r.LayoutTransform = rtNew;
                            CommandStack.AddUndo(r, CommandTypes.Rotate, oldangle, 180);
                        }
                    }
                }
            }
            else if (target is System.Windows.Controls.Grid && (target.Name.Contains(ControlNameEnum.shape.ToString()) || target.Name.Contains(ControlNameEnum.line.ToString())))
            {
                Grid g = target as Grid;
                if (g != null)
                {
                    RotateTransform rt = g.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        // The shape Grid returns early if it is already at 180 after truncation.
                        if ((int)oldangle == 180) return;
                    }
                    RotateTransform rtNew = new RotateTransform(180);
                    g.LayoutTransform = rtNew;

                    var cc = g.Parent as ContentControl;
                    if (cc != null)
                    {
                        int oldangle_v = (int)oldangle;
                        // Half-turn sizing: only an upright start (90 or 270) swaps the frame.
                        // From 0 or an odd angle, it stays as it is.
                        switch (oldangle_v)
                        {
                            case 90:
                            case 270:
                                cc.Height = cc.ActualWidth;
                                cc.Width = cc.ActualHeight;
                                break;
                            default:
                                break;
                        }
                    }

                    // Records the shape Grid with its previous and new angle.
                    CommandStack.AddUndo(g, CommandTypes.Rotate, oldangle, 180);
                }
            }
            else if (target is System.Windows.Shapes.Ellipse && target.Name.Contains(ControlNameEnum.shape.ToString()))//五角星
            {
                Grid pv = target.Parent as Grid;
                if (pv != null)
                {
                    RotateTransform rt = pv.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        // Early return when the Ellipse's parent Grid already sits at 180.
                        if ((int)oldangle == 180) return;
                    }
                    RotateTransform rtNew = new RotateTransform(180);
                    pv.LayoutTransform = rtNew;

                    var cc = pv.Parent as ContentControl;
                    if (cc != null)
                    {
                        int oldangle_v = (int)oldangle;
                        // The same upright-to-flat swap for the Ellipse's enclosing
                        // ContentControl.
                        switch (oldangle_v)
                        {
                            case 90:
                            case 270:
                                cc.Height = cc.ActualWidth;
                                cc.Width = cc.ActualHeight;
                                break;
                            default:
                                break;
                        }
                    }

                    CommandStack.AddUndo(pv, CommandTypes.Rotate, oldangle, 180);
                }
            }
            else
            {
                // The unmatched element turns itself, and its size is not touched.
                RotateTransform rt = target.LayoutTransform as RotateTransform;
                if (rt != null)
                {
                    oldangle = rt.Angle;
                    if ((int)oldangle == 180) return;
                }
                RotateTransform rtNew = new RotateTransform(180);
                target.LayoutTransform = rtNew;
                CommandStack.AddUndo(target, CommandTypes.Rotate, oldangle, 180);
            }
        }


        /// <summary>
        /// 旋转270
        /// </summary>
        private void cm_rotate270_Click(object sender, RoutedEventArgs e)
        {
            // The 270° handler follows the 90° one: both end upright, so sizing logic is shared in
            // kind, and only a flat old angle (0 or 180) swaps the frame.
            double oldangle = 0;
            // The menu item must again sit one submenu below the ContextMenu for PlacementTarget
            // to be found.
            FrameworkElement target = (((e.Source as MenuItem).Parent as MenuItem).Parent as ContextMenu).PlacementTarget as FrameworkElement;
            if ((target is System.Windows.Controls.Image && target.Name.Contains("bar")) || (target is TextBlock && target.Name.Contains("txBar")))
            {
                Grid pv = target.Parent as Grid;
                if (pv != null)
                {
                    RotateTransform rt = pv.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        // 270.4 truncates to 270 and counts as done. A Grid with no
                        // RotateTransform keeps oldangle 0 and is rotated.
                        if ((int)oldangle == 270) return;
                    }
                    RotateTransform rtNew = new RotateTransform(270);
                    pv.LayoutTransform = rtNew;

                    var cc = pv.Parent as ContentControl;
                    if (cc != null)
                    {
                        // From 0 or 180 the frame is swapped. From 90 it is already upright, so
                        // its size is kept, since a half turn does not change the bounding box.
                        int oldangle_v = (int)oldangle;
                        switch (oldangle_v)
                        {
                            case 0:
                            case 180:
                                // For example, a frame laid out 200 by 50 at 180° becomes Height
                                // 200 and Width 50.
                                cc.Height = cc.ActualWidth;
                                cc.Width = cc.ActualHeight;
                                break;
                            default:
                                break;
                        }
                    }

                    // Undo records the bar Grid with the old angle and 270.
                    CommandStack.AddUndo(pv, CommandTypes.Rotate, oldangle, 270);
                }
            }
            else if (target is DockPanel)
            {
                RichTextBox r = null;
                DockPanel pv = target as DockPanel;
                // The DockPanel text box rotates alone, as in every handler.
                r = pv.Children[0] as RichTextBox;
                if (r != null)
                {
                    RotateTransform rt = r.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        if ((int)oldangle == 270) return;
                    }
                    RotateTransform rtNew = new RotateTransform(270);
                    r.LayoutTransform = rtNew;
                    CommandStack.AddUndo(r, CommandTypes.Rotate, oldangle, 270);
                }
            }
            else if ((target is System.Windows.Controls.RichTextBox) || (target is System.Windows.Controls.Grid && target.Name.Contains("gridText")))
            {
                RichTextBox r = null;
                if (target is System.Windows.Controls.RichTextBox)
                {
                    r = target as RichTextBox;
                }
                else if (target is System.Windows.Controls.Grid)
                {
                    Grid p = target as Grid;
                    r = p.Children[0] as RichTextBox;
                }
                if (r != null)
                {
                    Grid gg = r.Parent as Grid;
                    if (gg != null)
                    {
                        ContentControl ccc = gg.Parent as ContentControl;
                        if (ccc != null)
                        {
                            // Going upright: the fixed Width moves to Height and Width goes to
                            // NaN, as in the 90° handler. This also happens when the box is
                            // already at 270.
                            if (!double.IsNaN(ccc.Width))
                            {
                                ccc.Height = ccc.Width;
                                ccc.Width = double.NaN;
                            }
                        }
                    }


                    // The text box's own angle decides the early return, after the frame has been
                    // adjusted.
                    RotateTransform rt = r.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        if ((int)oldangle == 270) return;
                    }
                    RotateTransform rtNew = new RotateTransform(270);
                    r.LayoutTransform = rtNew;
                    // Undo records the RichTextBox's transition to 270.
                    CommandStack.AddUndo(r, CommandTypes.Rotate, oldangle, 270);
                }
            }
            else if (target is System.Windows.Controls.ContentControl && target.Name.Contains("dp"))//判断是否是扩展链接
            {
                ContentControl cc = target as ContentControl;
                if (cc != null)
                {
                    Grid gg = cc.Content as Grid;
                    if (gg != null)
                    {
                        // The extension link's text box turns to 270 inside an unchanged frame.
                        RichTextBox r = gg.Children[0] as RichTextBox;
                        if (r != null)
                        {
                            RotateTransform rt = r.LayoutTransform as RotateTransform;
                            if (rt != null)
                            {
                                oldangle = rt.Angle;
                                if ((int)oldangle == 270) return;
                            }
                            RotateTransform rtNew = new RotateTransform(270);
                            r.LayoutTransform = rtNew;
                            CommandStack.AddUndo(r, CommandTypes.Rotate, oldangle, 270);
                        }
                    }
                }
            }
            else if (target is System.Windows.Controls.Grid && (target.Name.Contains(ControlNameEnum.shape.ToString()) || target.Name.Contains(ControlNameEnum.line.ToString())))
            {
                Grid g = target as Grid;
                if (g != null)
                {
                    RotateTransform rt = g.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        // The shape Grid returns early when its truncated angle is already 270.
                        if ((int)oldangle == 270) return;
                    }
                    RotateTransform rtNew = new RotateTransform(270);
                    g.LayoutTransform = rtNew;

                    var cc = g.Parent as ContentControl;
                    if (cc != null)
                    {
                        int oldangle_v = (int)oldangle;
                        // The shape frame is swapped only when leaving a flat angle.
                        switch (oldangle_v)
                        {
                            case 0:
                            case 180:
                                cc.Height = cc.ActualWidth;
                                cc.Width = cc.ActualHeight;
                                break;
                            default:
                                break;
                        }
                    }

                    // Records the shape Grid's change for undo.
                    CommandStack.AddUndo(g, CommandTypes.Rotate, oldangle, 270);
                }
            }
            else if (target is System.Windows.Shapes.Ellipse && target.Name.Contains(ControlNameEnum.shape.ToString()))//五角星
            {
                Grid pv = target.Parent as Grid;
                if (pv != null)
                {
                    RotateTransform rt = pv.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        oldangle = rt.Angle;
                        // The Ellipse's parent Grid is checked against 270 before anything is
                        // changed.
                        if ((int)oldangle == 270) return;
                    }
                    RotateTransform rtNew = new RotateTransform(270);
                    pv.LayoutTransform = rtNew;

                    var cc = pv.Parent as ContentControl;
                    if (cc != null)
                    {
                        // The same flat-to-upright swap on the Ellipse's frame, using the
                        // still-unrotated actual sizes.
                        int oldangle_v = (int)oldangle;
                        switch (oldangle_v)
                        {
                            case 0:
                            case 180:
                                cc.Height = cc.ActualWidth;
                                cc.Width = cc.ActualHeight;
                                break;
                            default:
                                break;
                        }
                    }

                    CommandStack.AddUndo(pv, CommandTypes.Rotate, oldangle, 270);
                }
            }
            else
            {
                RotateTransform rt = target.LayoutTransform as RotateTransform;
                if (rt != null)
                {
                    oldangle = rt.Angle;
                    // Fallback: the element itself is compared against 270 and rotated in place
                    // with no frame change.
                    if ((int)oldangle == 270) return;
                }
                RotateTransform rtNew = new RotateTransform(270);
                target.LayoutTransform = rtNew;
                CommandStack.AddUndo(target, CommandTypes.Rotate, oldangle, 270);
            }
        }

        #endregion
    }
}
