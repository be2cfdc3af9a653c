/*
 * Draws a rectangle overlay on a WPF Canvas that can be rotated: a SelectionRect plus, when
 * grabbable, eight GrabHandle children, and it turns handle drags into edge-move notifications.
 * Geometry is kept in an unrotated frame (Left, Top, Width, Height). Every handle is placed by
 * rotating its unrotated anchor by Angle about the center of OriginalRect, and UpdateX and UpdateY
 * are the one path that moves the visuals. A drag on one handle runs down, move, up: down stores
 * the grabbed and opposite handle positions un-rotated, and each move un-rotates the pointer and
 * hands it to HandleMoved, which resizes the overlay and raises EdgeMoved. Callers can map that
 * event onto their own rectangle with GetNewPosition, and CommitMove moves the rotation center to
 * the current rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace TelvoTra.Infrastructure.Controls
{
    public class GrabRect : IDisposable
    {
        private static Brush GrabbableBorderBrush { get; } = Brushes.DarkSlateGray;
        private static Brush UngrabbableBorderBrush { get; } = Brushes.SlateGray;
        private static Brush GrabbableFillBrush { get; } = Brushes.Transparent;
        /// <summary>
        /// Non-grabbable overlays are drawn with a slate gray fill at alpha 80 of 255, so they read
        /// as shaded; grabbable ones get a transparent fill.
        /// </summary>
        private static Brush UngrabbableFillBrush { get; } = new SolidColorBrush(Color.FromArgb(80, 96, 112, 128));

        /// <summary>
        /// Always holds eight entries in a fixed order going round the rectangle, so index + 4 (mod
        /// 8) is the opposite handle. HandleMoved and UpdateX/UpdateY rely on these indices.
        /// Entries are null when the overlay is not grabbable.
        /// </summary>
        private List<GrabHandle> Handles { get; }
        /// <summary>
        /// Drawn outline. Its Left/Top/Width/Height stay normalized (non-negative size) while the
        /// stored _Width/_Height may go negative.
        /// </summary>
        private SelectionRect BoundingBox { get; }
        private Canvas Parent { get; }

        public const double HandleSize = 6.0;

        public delegate Point PointAdjuster(Point position);

        /// <summary>
        /// Optional hook applied to each pointer position, in Parent coordinates, before it is
        /// un-rotated; when null the raw pointer position is used.
        /// </summary>
        public PointAdjuster AdjustPoint = null;

        /// <summary>
        /// Unrotated rectangle whose center is the pivot for all handle rotation and the bounding
        /// box rotation center. It changes only through the setter, the constructor and CommitMove.
        /// </summary>
        public Rect OriginalRect { get; set; }

        /// <summary>
        /// Rotation is stored on the bounding box. Setting it also re-picks each handle's Direction
        /// and re-places every handle at the new angle.
        /// </summary>
        public double Angle
        {
            get => BoundingBox.Angle;
            set
            {
                BoundingBox.Angle = value;
                for (int i = 0; i < Handles.Count; ++i) {
                    if (Handles[i] != null) {
                        // Handle i sits at a nominal direction of 225 - 45*i degrees (225 for
                        // LeftTop, 90 for MiddleBottom, 0 for RightMiddle), shifted by the
                        // rotation. The extra 22.5 centers each 45-degree sector on its nominal
                        // direction, so a handle snaps to the nearest of eight directions.
                        var angle = (225 - i * 45 + value);
                        var sin = Math.Sin(Math.PI * (angle + 22.5) / 180);
                        var cos = Math.Cos(Math.PI * (angle + 22.5) / 180);
                        // Worked case: at Angle 90, handle 0 gives 225 + 90 + 22.5 = 337.5
                        // degrees, sin ≈ -0.38 and cos ≈ 0.92. None of the tests before the final
                        // else match, so it becomes RightTop. At Angle 0 every handle keeps its
                        // own direction.
                        if (0 < sin && sin <= cos) Handles[i].Direction = GrabHandle.HandlePosition.RightMiddle;
                        else if(sin > cos && cos >= 0) Handles[i].Direction = GrabHandle.HandlePosition.RightBottom;
                        else if (0 > cos && cos >= -sin) Handles[i].Direction = GrabHandle.HandlePosition.MiddleBottom;
                        else if (-cos > sin && sin >= 0) Handles[i].Direction = GrabHandle.HandlePosition.LeftBottom;
                        else if (0 > sin && sin >= cos) Handles[i].Direction = GrabHandle.HandlePosition.LeftMiddle;
                        else if (sin < cos && cos <= 0) Handles[i].Direction = GrabHandle.HandlePosition.LeftTop;
                        else if (0 < cos && cos <= -sin) Handles[i].Direction = GrabHandle.HandlePosition.MiddleTop;
                        else Handles[i].Direction = GrabHandle.HandlePosition.RightTop;
                    }
                }
                // Handle positions depend on Angle, so they are recomputed after the rotation
                // changes.
                UpdateX(Left, Width);
                UpdateY(Top, Height);
            }
        }

        /// <summary>
        /// Keeps the on-screen placement but moves the rotation pivot to the center of the current
        /// rectangle. It first finds where the current corners appear when rotated about the old
        /// pivot, then solves for the unrotated top-left that gives the same picture when rotated
        /// about their midpoint.
        /// </summary>
        public void CommitMove()
        {
            var center1  = SyvaRel.Util.Center(OriginalRect);
            var (leftd1, topd1) = SyvaRel.Util.Rotate(Left, Top, Angle, center1.X, center1.Y);
            var (rightd1, bottomd1) = SyvaRel.Util.Rotate(Left + Width, Top + Height, Angle, center1.X, center1.Y);
            // The midpoint of the two rotated opposite corners is the visual center, and it is the
            // same in any frame, so it becomes the new pivot.
            var newcenter = new Point((leftd1 + rightd1) / 2, (topd1 + bottomd1) / 2);
            // Rotating the visual top-left back by -Angle about the new pivot gives the unrotated
            // top-left for that pivot.
            var (left2, top2) = SyvaRel.Util.Rotate(leftd1, topd1, -Angle, newcenter.X, newcenter.Y);
            BoundingBox.RotCenterX = newcenter.X;
            BoundingBox.RotCenterY = newcenter.Y;
            // OriginalRect must be replaced before Left and Top are set, because those setters
            // place the handles about the center of OriginalRect.
            OriginalRect = new Rect(left2, top2, Width, Height);
            Left = left2;
            Top = top2;
        }

        /// <summary>
        /// The rect is in unrotated Canvas coordinates. Without grabbable, no handles are created
        /// and the overlay only shows a shaded box.
        /// </summary>
        public GrabRect(Canvas parent, Rect rect, bool grabbable = false)
        {
            Parent = parent;
            OriginalRect = rect;
            if (grabbable) {
                // The order LeftTop, LeftMiddle, LeftBottom, MiddleBottom, RightBottom,
                // RightMiddle, RightTop, MiddleTop goes round the rectangle. The switches in
                // HandleMoved and the opposite-handle lookup depend on it.
                Handles = new List<GrabHandle>() {
                    new GrabHandle(GrabHandle.HandlePosition.LeftTop) { Size = HandleSize },
                    new GrabHandle(GrabHandle.HandlePosition.LeftMiddle) { Size = HandleSize },
                    new GrabHandle(GrabHandle.HandlePosition.LeftBottom) { Size = HandleSize },
                    new GrabHandle(GrabHandle.HandlePosition.MiddleBottom) { Size = HandleSize },
                    new GrabHandle(GrabHandle.HandlePosition.RightBottom) { Size = HandleSize },
                    new GrabHandle(GrabHandle.HandlePosition.RightMiddle) { Size = HandleSize },
                    new GrabHandle(GrabHandle.HandlePosition.RightTop) { Size = HandleSize },
                    new GrabHandle(GrabHandle.HandlePosition.MiddleTop) { Size = HandleSize },
                };
                foreach (var handle in Handles) {
                    handle.MouseLeftButtonDown += GrabHandle_MouseButtonDown;
                    handle.MouseMove += GrabHandle_MouseMove;
                    handle.MouseLeftButtonUp += GrabHandle_MouseButtonUp;
                }
                BoundingBox = new SelectionRect() { BorderBrush = GrabbableBorderBrush, FillBrush = GrabbableFillBrush, BorderThickness = new Thickness(1) };
            } else {
                // Eight nulls keep Handles[i] indexable, so the placement code only needs null
                // checks.
                Handles = new List<GrabHandle>() { null, null, null, null, null, null, null, null };
                BoundingBox = new SelectionRect() { BorderBrush = UngrabbableBorderBrush, FillBrush = UngrabbableFillBrush, BorderThickness = new Thickness(1) };
            }
            foreach (var handle in Handles) {
                if (handle != null) parent.Children.Add(handle);
            }
            // The box is added after the handles, so at equal ZIndex WPF renders it above them.
            parent.Children.Add(BoundingBox);
            // UpdateX runs while Top and Height are still unset, so handles are briefly placed
            // with a zero vertical extent; the UpdateY call right after corrects them.
            UpdateX(rect.Left, rect.Width);
            UpdateY(rect.Top, rect.Height);
        }

        /// <summary>
        /// Starts a drag. Both the grabbed handle and its opposite (index + 4 mod 8) are stored in
        /// the unrotated frame, so later moves can be compared along plain X/Y axes.
        /// </summary>
        private void GrabHandle_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is GrabHandle handle) {
                int index = Handles.IndexOf(handle);
                if (index >= 0) {
                    GrabbedPoint = SyvaRel.Util.Rotate(handle.Position, -Angle, SyvaRel.Util.Center(OriginalRect));
                    OppositePoint = SyvaRel.Util.Rotate(Handles[(index + 4) % 8].Position, -Angle, SyvaRel.Util.Center(OriginalRect));
                    // Capturing the mouse keeps MouseMove and MouseLeftButtonUp coming to this
                    // handle even when the pointer leaves it.
                    handle.CaptureMouse();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Ignored unless a drag was started on a handle of this overlay, since GrabbedPoint is
        /// null otherwise.
        /// </summary>
        private void GrabHandle_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is GrabHandle handle && GrabbedPoint != null) {
                int index = Handles.IndexOf(handle);
                if (index >= 0) {
                    var pos = e.GetPosition(Parent);
                    if (AdjustPoint != null)
                        pos = AdjustPoint?.Invoke(pos) ?? default;
                    // The pointer is brought into the unrotated frame, about the same pivot the
                    // handles were placed with, so HandleMoved works on axis-aligned edges.
                    pos = SyvaRel.Util.Rotate(pos, -Angle, SyvaRel.Util.Center(OriginalRect));
                    HandleMoved(index, pos, false);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Ends the drag with the final pointer position, marked as end of move, then releases the
        /// capture taken on mouse down.
        /// </summary>
        private void GrabHandle_MouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is GrabHandle handle && GrabbedPoint != null) {
                int index = Handles.IndexOf(handle);
                if (index >= 0) {
                    var pos = e.GetPosition(Parent);
                    if (AdjustPoint != null)
                        pos = AdjustPoint?.Invoke(pos) ?? default;
                    pos = SyvaRel.Util.Rotate(pos, -Angle, SyvaRel.Util.Center(OriginalRect));
                    HandleMoved(index, pos, true);
                    handle.ReleaseMouseCapture();
                    e.Handled = true;
                }
                // The drag state is cleared even when the sender is not one of this overlay's
                // handles, so a stray up event still ends the drag.
                GrabbedPoint = null;
                OppositePoint = null;
            }
        }

        /// <summary>
        /// Moves the edges tied to the dragged handle by the pointer's offset from GrabbedPoint,
        /// updates the visuals and raises EdgeMoved. Corner handles move two edges; middle handles
        /// move one, so for a middle handle the other axis and its flag stay untouched.
        /// </summary>
        private void HandleMoved(int handleId, Point position, bool isEndOfMove)
        {
            // Example: grabbed (100, 50), pointer (120, 40) gives diff (20, -10). Dragging handle
            // 4 (RightBottom) then adds 20 to right and -10 to bottom.
            var diff = position - GrabbedPoint.Value;
            // The edges are rebuilt from the grabbed and opposite points rather than from
            // Left/Top. Each event therefore applies the full offset since mouse down, not an
            // increment.
            var (left, top) = (Math.Min(GrabbedPoint.Value.X, OppositePoint.Value.X), Math.Min(GrabbedPoint.Value.Y, OppositePoint.Value.Y));
            var (right, bottom) = (Math.Max(GrabbedPoint.Value.X, OppositePoint.Value.X), Math.Max(GrabbedPoint.Value.Y, OppositePoint.Value.Y));
            // The flag set starts as EndMove on mouse up and None otherwise; the edge flags are
            // OR-ed in below.
            var type = (isEndOfMove ? EdgeMoveEventArgs.MoveType.EndMove : 0);
            double newx = GrabbedPoint.Value.X;
            double newy = GrabbedPoint.Value.Y;
            // Handles 0-2 sit on the left edge and 4-6 on the right; 3 and 7 leave X alone.
            switch (handleId) {
                case 0:
                case 1:
                case 2:
                    left += diff.X;
                    newx = position.X;
                    type |= EdgeMoveEventArgs.MoveType.Left;
                    break;
                case 4:
                case 5:
                case 6:
                    right += diff.X;
                    newx = position.X;
                    type |= EdgeMoveEventArgs.MoveType.Right;
                    break;
            }
            // Handles 0, 6 and 7 sit on the top edge and 2-4 on the bottom; 1 and 5 leave Y alone.
            switch (handleId) {
                case 0:
                case 6:
                case 7:
                    top += diff.Y;
                    newy = position.Y;
                    type |= EdgeMoveEventArgs.MoveType.Top;
                    break;
                case 2:
                case 3:
                case 4:
                    bottom += diff.Y;
                    newy = position.Y;
                    type |= EdgeMoveEventArgs.MoveType.Bottom;
                    break;
            }
            // NewCoord keeps the grabbed coordinate on any axis the handle does not move, so
            // GetNewPosition sees a scale factor of 1 there.
            var e = new EdgeMoveEventArgs() {
                Origin = OppositePoint.Value,
                OriginalCoord = GrabbedPoint.Value,
                NewCoord = new Point(newx, newy),
                Type = type,
            };
            if (isEndOfMove) {
                OppositePoint = null;
                GrabbedPoint = null;
            }
            // On the final event the edges are normalized (min edge, absolute size) so a
            // dragged-through rectangle ends with a positive size. During the drag the raw signed
            // size is stored, keeping the left/right and top/bottom roles fixed until release.
            if (isEndOfMove) {
                if (type.HasFlag(EdgeMoveEventArgs.MoveType.Left) || type.HasFlag(EdgeMoveEventArgs.MoveType.Right))
                    UpdateX(Math.Min(left, right), Math.Abs(right - left));
                if (type.HasFlag(EdgeMoveEventArgs.MoveType.Top) || type.HasFlag(EdgeMoveEventArgs.MoveType.Bottom))
                    UpdateY(Math.Min(top, bottom), Math.Abs(bottom - top));
            } else {
                if (type.HasFlag(EdgeMoveEventArgs.MoveType.Left) || type.HasFlag(EdgeMoveEventArgs.MoveType.Right))
                    UpdateX(left, right - left);
                if (type.HasFlag(EdgeMoveEventArgs.MoveType.Top) || type.HasFlag(EdgeMoveEventArgs.MoveType.Bottom))
                    UpdateY(top, bottom - top);
            }
            // Raised after the visuals are updated, once per mouse move and once on release;
            // subscribers tell them apart by the EndMove flag.
            EdgeMoved?.Invoke(e);
        }

        /// <summary>
        /// Applies to the box and to every existing handle together.
        /// </summary>
        public Visibility Visibility
        {
            get => BoundingBox.Visibility;
            set {
                BoundingBox.Visibility = value;
                foreach (var handle in Handles) if (handle != null) handle.Visibility = value;
            }
        }

        /// <summary>
        /// All four size properties route through UpdateX/UpdateY, so setting any of them moves the
        /// handles and the box at once. Width and Height can be negative during a drag.
        /// </summary>
        public double Left
        {
            get => _Left;
            set => UpdateX(value, _Width);
        }
        public double Top
        {
            get => _Top;
            set => UpdateY(value, _Height);
        }
        public double Width
        {
            get => _Width;
            set => UpdateX(_Left, value);
        }
        public double Height
        {
            get => _Height;
            set => UpdateY(_Top, value);
        }

        private double _Left;
        private double _Top;
        private double _Width;
        private double _Height;

        /// <summary>
        /// Both are non-null only between mouse down and the end of the drag; both are in the
        /// unrotated frame.
        /// </summary>
        private Point? GrabbedPoint = null;
        private Point? OppositePoint = null;

        /// <summary>
        /// Sets the horizontal extent, keeping the current Top and Height. Each handle's unrotated
        /// anchor is rotated by Angle about the center of OriginalRect, not about the center of the
        /// new rectangle, so a resize keeps the old pivot until CommitMove.
        /// </summary>
        private void UpdateX(double left, double width)
        {
            // anchoring position : before rotation
            var oleft = left;
            var orght = left + width;
            var otop = Top;
            var obtm = Top + Height;
            var ocntx = (oleft + orght) / 2;
            var ocnty = (otop + obtm) / 2;
            // position of handles : after rotation
            if (Handles[0] != null) {
                var p = SyvaRel.Util.Rotate(new Point(oleft, otop), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[0].X = p.X; Handles[0].Y = p.Y;
            }
            if (Handles[1] != null) {
                var p = SyvaRel.Util.Rotate(new Point(oleft, ocnty), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[1].X = p.X; Handles[1].Y = p.Y;
            }
            if (Handles[2] != null) {
                var p = SyvaRel.Util.Rotate(new Point(oleft, obtm), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[2].X = p.X; Handles[2].Y = p.Y;
            }
            if (Handles[3] != null) {
                var p = SyvaRel.Util.Rotate(new Point(ocntx, obtm), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[3].X = p.X; Handles[3].Y = p.Y;
            }
            if (Handles[4] != null) {
                var p = SyvaRel.Util.Rotate(new Point(orght, obtm), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[4].X = p.X; Handles[4].Y = p.Y;
            }
            if (Handles[5] != null) {
                var p = SyvaRel.Util.Rotate(new Point(orght, ocnty), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[5].X = p.X; Handles[5].Y = p.Y;
            }
            if (Handles[6] != null) {
                var p = SyvaRel.Util.Rotate(new Point(orght, otop), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[6].X = p.X; Handles[6].Y = p.Y;
            }
            if (Handles[7] != null) {
                var p = SyvaRel.Util.Rotate(new Point(ocntx, otop), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[7].X = p.X; Handles[7].Y = p.Y;
            }
            // The box gets the normalized extent, and its rotation center follows OriginalRect so
            // it turns about the same pivot as the handles.
            BoundingBox.Left = Math.Min(oleft, orght);
            BoundingBox.Width = Math.Abs(orght - oleft);
            BoundingBox.RotCenterX = OriginalRect.Left + OriginalRect.Width / 2;
            (_Left, _Width) = (left, width);
        }
        /// <summary>
        /// Vertical counterpart of UpdateX: sets top and height, keeps the current Left and Width,
        /// and re-places all handles.
        /// </summary>
        private void UpdateY(double top, double height)
        {
            // anchoring position : before rotation
            var oleft = Left;
            var orght = Left + Width;
            var otop = top;
            var obtm = top + height;
            var ocntx = (oleft + orght) / 2;
            var ocnty = (otop + obtm) / 2;
            // position of handles : after rotation
            if (Handles[0] != null) {
                var p = SyvaRel.Util.Rotate(new Point(oleft, otop), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[0].X = p.X; Handles[0].Y = p.Y;
            }
            if (Handles[1] != null) {
                var p = SyvaRel.Util.Rotate(new Point(oleft, ocnty), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[1].X = p.X; Handles[1].Y = p.Y;
            }
            if (Handles[2] != null) {
                var p = SyvaRel.Util.Rotate(new Point(oleft, obtm), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[2].X = p.X; Handles[2].Y = p.Y;
            }
            if (Handles[3] != null) {
                var p = SyvaRel.Util.Rotate(new Point(ocntx, obtm), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[3].X = p.X; Handles[3].Y = p.Y;
            }
            if (Handles[4] != null) {
                var p = SyvaRel.Util.Rotate(new Point(orght, obtm), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[4].X = p.X; Handles[4].Y = p.Y;
            }
            if (Handles[5] != null) {
                var p = SyvaRel.Util.Rotate(new Point(orght, ocnty), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[5].X = p.X; Handles[5].Y = p.Y;
            }
            if (Handles[6] != null) {
                var p = SyvaRel.Util.Rotate(new Point(orght, otop), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[6].X = p.X; Handles[6].Y = p.Y;
            }
            if (Handles[7] != null) {
                var p = SyvaRel.Util.Rotate(new Point(ocntx, otop), Angle, SyvaRel.Util.Center(OriginalRect));
                Handles[7].X = p.X; Handles[7].Y = p.Y;
            }
            BoundingBox.Top = Math.Min(otop, obtm);
            BoundingBox.Height = Math.Abs(obtm - otop);
            BoundingBox.RotCenterY = OriginalRect.Top + OriginalRect.Height / 2;
            (_Top, _Height) = (top, height);
        }

        /// <summary>
        /// Moves and resizes the overlay to the given rectangle in the unrotated frame.
        /// </summary>
        public void UpdatePosition(Rect rect)
        {
            lock (this) {
                // Keeps the current sign of the size. If the width is negative (flipped mid-drag),
                // the rect is passed in from its right edge with a negative width. Example: Left
                // 10, Width 20, current Width -5 gives UpdateX(30, -20).
                if (Width >= 0)
                    UpdateX(rect.Left, rect.Width);
                else
                    UpdateX(rect.Left + rect.Width, -rect.Width);
                if (Height >= 0)
                    UpdateY(rect.Top, rect.Height);
                else
                    UpdateY(rect.Top + rect.Height, -rect.Height);
            }
        }

        /// <summary>
        /// Raises the box and then each handle to one above the highest ZIndex among the Parent's
        /// children. The maximum is re-read for each handle, so the handles stack above the box and
        /// above one another. Example: with a maximum of 3, the box gets 4 and the handles get 5 to
        /// 12.
        /// </summary>
        public void BringToFront()
        {
            Panel.SetZIndex(BoundingBox, Parent.Children.OfType<UIElement>().Max(e => Panel.GetZIndex(e)) + 1);
            foreach (var handle in Handles) {
                if (handle != null)
                    Panel.SetZIndex(handle, Parent.Children.OfType<UIElement>().Max(e => Panel.GetZIndex(e)) + 1);
            }
        }

        /// <summary>
        /// Detaches the box and any handles from the Parent canvas.
        /// </summary>
        public void Dispose()
        {
            foreach (var handle in Handles)
                if (handle != null)
                    Parent.Children.Remove(handle);
            Parent.Children.Remove(BoundingBox);
        }

        /// <summary>
        /// Describes one edge drag in the unrotated frame: Origin is the opposite handle, which
        /// stays fixed, OriginalCoord is the grabbed handle at mouse down, and NewCoord is the
        /// current pointer.
        /// </summary>
        public class EdgeMoveEventArgs
        {
            public Point Origin { get; set; }
            public Point OriginalCoord { get; set; }
            public Point NewCoord { get; set; }
            public MoveType Type { get; set; }

            [Flags]
            public enum MoveType
            {
                None = 0x00,
                Left = 0x01,
                Right = 0x02,
                Top = 0x04,
                Bottom = 0x08,
                EndMove = 0x10,  // true if those events has been triggered by MouseUp.
            }
        }
        public delegate void EdgeMoveEvent(EdgeMoveEventArgs e);

        public event EdgeMoveEvent EdgeMoved;

        /// <summary>
        /// Gives the axis-aligned rectangle with the same center after turning rect by the quarter
        /// turn nearest to angle. Angles within 45 degrees of 0 or 180 keep the rect as is; near 90
        /// or 270 the width and height swap. Example: (0, 0, 40, 20) near 90 has center (20, 10)
        /// and becomes (10, -10, 20, 40).
        /// </summary>
        private static Rect Normalize(Rect rect, double angle)
        {
            var s = Math.Sin(Math.PI * angle / 180);
            var c = Math.Cos(Math.PI * angle / 180);
            // These four sin/cos tests split the circle into quarters centered on 0, 90, 180 and
            // 270 degrees.
            var toohigh = -c < s && s <= c;
            var toowide = -s <= c && c < s;
            var toolow  = c <= s && s < -c;
            var toonarr = s < c && c <= -s;
            var center = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
            if (toohigh)
                return rect;
            else if (toowide) {
                var diff1 = new Point(rect.Left, rect.Bottom) - center;
                var diff2 = new Vector(-diff1.Y, diff1.X);
                var point = center + diff2;
                return new Rect(point.X, point.Y, rect.Height, rect.Width);
            } else if (toolow) {
                var diff1 = -(new Point(rect.Right, rect.Bottom) - center);
                var point = center + diff1;
                return new Rect(point.X, point.Y, rect.Width, rect.Height);
            } else if (toonarr) {
                var diff1 = new Point(rect.Right, rect.Top) - center;
                var diff2 = new Vector(diff1.Y, -diff1.X);
                var point = center + diff2;
                return new Rect(point.X, point.Y, rect.Height, rect.Width);
            }
            return default;
        }

        /// <summary>
        /// Applies an edge drag to a caller's rectangle. The rectangle is normalized for angle,
        /// each moved axis is scaled about Origin by how far the grabbed point moved relative to
        /// Origin, and the result is normalized back with -angle.
        /// </summary>
        public static Rect GetNewPosition(Rect rect, double angle, EdgeMoveEventArgs e)
        {
            var movingX = e.Type.HasFlag(EdgeMoveEventArgs.MoveType.Left) || e.Type.HasFlag(EdgeMoveEventArgs.MoveType.Right);
            var movingY = e.Type.HasFlag(EdgeMoveEventArgs.MoveType.Top) || e.Type.HasFlag(EdgeMoveEventArgs.MoveType.Bottom);
            // A zero difference on an axis means the grabbed and opposite points share that
            // coordinate (a middle handle). That axis is skipped so there is no division by zero.
            var coldiff = e.OriginalCoord - e.Origin;
            var norm_rect = Normalize(rect, angle);
            double left = norm_rect.Left;
            double top = norm_rect.Top;
            double width = norm_rect.Width;
            double height = norm_rect.Height;
            if (coldiff.X != 0 && movingX) {
                // Example: Origin.X 0, OriginalCoord.X 100, NewCoord.X 150 gives coef 1.5, so left
                // 20 becomes 30 and width 80 becomes 120.
                double coef = (e.NewCoord.X - e.Origin.X) / coldiff.X;
                left = (left - e.Origin.X) * coef + e.Origin.X;
                width *= coef;
                // A negative coef means the drag crossed Origin. Example: coef -0.5 turns left 20,
                // width 80 into -10, -40, then into -50, 40.
                if (width < 0) {
                    left += width;
                    width = -width;
                }
            }
            if (coldiff.Y != 0 && movingY) {
                double coef = (e.NewCoord.Y - e.Origin.Y) / coldiff.Y;
                top = (top - e.Origin.Y) * coef + e.Origin.Y;
                height *= coef;
                if (height < 0) {
                    top += height;
                    height = -height;
                }
            }
            return Normalize(new Rect(left, top, width, height), -angle);
        }

        /// <summary>
        /// Moves the overlay by offset given in the rotated, on-screen frame. The offset is applied
        /// to OriginalRect, which itself is left unchanged; it is not applied to the current Left
        /// and Top.
        /// </summary>
        public void Shift(Vector offset)
        {
            var o = OriginalRect;
            // Rotating the offset by -Angle turns it into an unrotated-frame offset. Because the
            // handles are rotated by Angle when drawn, they then move on screen by exactly offset.
            var diff = SyvaRel.Util.Rotate(offset.X, offset.Y, -Angle, 0, 0);
            o.Offset(diff.Item1, diff.Item2);
            // UpdatePosition keeps any negative width or height sign currently in effect.
            UpdatePosition(o);
            SyvaRel.Util.Center(o);
        }

    }
}
