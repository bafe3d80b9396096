/*
 * Draws a chart callout: a rounded text box anchored at _secondPoint with a pointed tail reaching
 * to the lead point _firstPoint. The constructor copies the callout style defaults from the shared
 * default-property store. Draw checks the plot area, lays out the text, paints the outline and
 * then the text, and finally hands over to the base class. GetPathGeometry traces that outline and
 * stores it in _pathGeometry, which Contains reuses for hit testing. Three handles are exposed:
 * the lead point, the box anchor and a grip on the box's right edge; MoveHandleTo moves a point or
 * changes the box width (TextRectPixLength).
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Graphics
{ 
    /// <summary>
    /// 注释线
    /// </summary>
    internal class GraphicsCallout : GraphicsTextBase
    {
        /// <summary>
        /// Corner radius in pixels for the rounded box. It is also the half-width of the tail's
        /// base, so the tail meets the box over 2 × 6 = 12 pixels.
        /// </summary>
        private int _radius = 6;

        /// <summary>
        /// Identifies this shape by casting the Callout tool type, so it matches the tool that
        /// creates it.
        /// </summary>
        public override int ID
        {
            get
            {
                return (int)ToolType.Callout;
            }
        }


        /// <summary>
        /// Display name shown for this shape type, a fixed Chinese label.
        /// </summary>
        public override string Name
        {
            get
            {
                return "注释";
            }
        }

        /// <summary>
        /// Creates an empty callout with both points at (0,0). Contains never reports a hit while
        /// the lead point stays at the origin.
        /// </summary>
        public GraphicsCallout()
            : this(string.Empty, new Point(), new Point())
        {
        }



        /// <summary>
        /// Handle 1 is the lead point, handle 2 is the box anchor and handle 3 is the width grip;
        /// see GetHandle and MoveHandleTo.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// leadPoint becomes _firstPoint (the tail tip) and rectPoint becomes _secondPoint (the box
        /// anchor); the base constructor stores them.
        /// </summary>
        public GraphicsCallout(string text, Point leadPoint, Point rectPoint)
            : base(leadPoint,rectPoint)
        {
            TextContent = text;

            // Every style value comes from the shared Callout defaults at construction time, so
            // later changes to those defaults affect only callouts created afterwards.
            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextFontFamilyName;

            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextBold;

            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextFontSize;

            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextUnderline;

            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BackgroundBrushKey;

            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BackgroundOpacity;

            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BackgroundVisible;

            // The Border* defaults feed the Line* properties, so the box outline is stroked with
            // the same line pen that the base class builds from them.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderBrushKey;

            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderOpacity;

            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderThickness;

            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderDashType;

            BorderVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderVisible;

           LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderBrushKey;
        }


        /// <summary>
        /// Paint order matters: the background and outline go first so the text lands on top, and
        /// the key-point labels follow the text. Any exception is logged and swallowed, so one bad
        /// callout does not stop the rest of the chart from drawing.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                // Refreshes the plot-area state before the two InPlotArea checks below read it.
                IsPointInPlotArea();


                // The callout is skipped only when both points lie outside the plot area; if
                // either point is inside, the whole shape is drawn.
                if (!InPlotArea(_firstPoint) && !InPlotArea(_secondPoint))
                {
                    return;
                }

                Shareable = true;

                // A null brush makes DrawBackground stroke or skip the outline without filling it,
                // which is how a hidden background is rendered.
                Brush backgroundBrushTemp = null;
                if (BackgroundVisible)
                {
                    backgroundBrushTemp = _backgroundBrush;
                }

               

                // Runs before the background and text are drawn, because those steps read
                // FormattedText, TextLocation and TextTargetRectangle.
                CreateFormattedText(TextContent, _secondPoint);
                var ga = ChartFunction.PlotAreaData().GetPlotArea();

                // DrawBackground uses TextTargetRectangle as it stands after the text layout
                // above.
                DrawBackground(drawingContext, backgroundBrushTemp);
                
                drawingContext.DrawText(FormattedText, TextLocation);


                // Numbers the two points while key points are being set. Label 1 sits 10 px left
                // of and 6 px below the lead point, so a lead point at (100,200) gets its label at
                // (90,206). Label 2 sits 10 px left of and 30 px above the anchor.
                if (SettingKeyPoints)
                {
                    DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 10, _firstPoint.Y + 6), _lineBrush);
                    DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 10, _secondPoint.Y - 30), _lineBrush);

                }

                Shareable = true;
                // The base class then draws its own parts on top of the callout.
                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                // Only the message is logged; nothing is rethrown to the caller.
                LogHelper.Quote.LogError("注释画线出错：" + ex.ToString());
            }
        }
       

        /// <summary>
        /// Hit test. It uses the plain box when the lead point lies inside it, and otherwise the
        /// full outline including the tail, widened by LineHitTestWidth.
        /// </summary>
        public override bool Contains(Point point)
        {
            // Mirrors the early exit in Draw, so a callout that is not drawn cannot be hit.
            if (!InPlotArea(_firstPoint) && !InPlotArea(_secondPoint))
            {
                return false;
            }

            // A lead point at exactly the origin (the default constructor's value) never counts as
            // a hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            // This is the same inclusive inside-the-box test that DrawBackground uses; in that
            // case no tail is drawn, so only the rectangle is tested.
            if (_firstPoint.X >= TextTargetRectangle.Left
                   && _firstPoint.Y >= TextTargetRectangle.Top
                       && _firstPoint.X <= TextTargetRectangle.Right
                           && _firstPoint.Y <= TextTargetRectangle.Bottom)
            {
                return TextTargetRectangle.Contains(point); 
            }


            // Reuses the outline stored by the most recent DrawBackground call, and builds one
            // here only when none exists yet.
            if (_pathGeometry == null)
            {
                _pathGeometry = this.GetPathGeometry();
            }

            // Absolute tolerance gives a fixed pixel margin of LineHitTestWidth around the filled
            // outline, so clicks just outside the border or tail still hit.
            if (_pathGeometry.FillContains(point,this.LineHitTestWidth,ToleranceType.Absolute))
            {
                return true;
            }
            

            return false;
        }
        

        /// <summary>
        /// Both point handles get the diagonal resize cursor. The width grip gets the horizontal
        /// one, because only X matters when it is dragged.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:

                    return Cursors.SizeNWSE;
                case 2:
                   
                    return Cursors.SizeNWSE;
              
                case 3:

                    return Cursors.SizeWE;
            }

            // Any handle number other than 1 to 3 falls back to the default cursor.
            return  HelperFunctions.DefaultCursor;
        }


        /// <summary>
        /// Fills in AnchorPoint for the requested handle and returns it. Handles 1 and 2 are marked
        /// as key points; the width grip is not.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                AnchorPoint.Point = _firstPoint;

                AnchorPoint.IsKeyPoint = true;
            }
            else if (handleNumber == 2)
            {

                AnchorPoint.Point = _secondPoint;

                AnchorPoint.IsKeyPoint = true;
            }
            else
            {
                // The width grip sits at the middle of the box's right edge. For a box with X 100,
                // Width 80 and Height 30, and _secondPoint.Y 50, the grip is at (180, 65).
                AnchorPoint.Point = new Point(TextTargetRectangle.X + TextTargetRectangle.Width, _secondPoint.Y + TextTargetRectangle.Height / 2);

                AnchorPoint.IsKeyPoint = false;
            }

            return AnchorPoint;
        }


        /// <summary>
        /// Handles 1 and 2 replace a point after passing it through FixMousePoint and then rebuild
        /// the key-point list. Handle 3 only changes the box width.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            if (handleNumber == 1)
            {
                // The point is adjusted by FixMousePoint before it is stored, so the stored value
                // can differ from the raw mouse position.
                point = FixMousePoint(point, true);

                _firstPoint = point;

                // Keeps the key-point list in step with the moved lead point.
                this.ReloadKeyPointsList();


            }
            else if (handleNumber == 2)
            {
                point = FixMousePoint(point, true);

                _secondPoint = point;

                // Same as handle 1, but for the box anchor.
                this.ReloadKeyPointsList();

            }
            else
            {
                // The width changes only while no drawing is in progress. Width is measured
                // from the box's left point (_secondPoint), so dragging the grip to the left of it
                // cannot collapse the box.
                if (ChartFunction.CurrentState == DrawLineState.None)
                {
                    // The width is the grip's X minus the anchor's X. With _secondPoint.X at 100,
                    // dragging to 250 gives 150, dragging to 110 gives 10, and dragging to 50
                    // gives -50.
                    TextRectPixLength = point.X - _secondPoint.X;
                    // Any result up to 20, including a negative one, is raised to 20, so the box
                    // keeps at least 20 pixels of width.
                    if (TextRectPixLength <= 20)
                    {
                        TextRectPixLength = 20;
                    }

                    // Set to 1 whenever the width is changed through this grip.
                    TextMaxLength = 1;
                }
            }
        }

        // 绘制背景边框线
        private void DrawBackground(DrawingContext drawingContext, Brush backgoundBrush)
        {
            // Lead point inside or on the box (an inclusive test): a plain rounded rectangle is
            // drawn with no tail, stroked with _linePen whatever BorderVisible says.
            if (_firstPoint.X >= TextTargetRectangle.Left
                   && _firstPoint.Y >= TextTargetRectangle.Top
                       && _firstPoint.X <= TextTargetRectangle.Right
                           && _firstPoint.Y <= TextTargetRectangle.Bottom)
            {
                drawingContext.DrawRoundedRectangle(backgoundBrush,_linePen,TextTargetRectangle,_radius,_radius);

                return;
            }



            // The outline is rebuilt on every draw and stored, so Contains hit-tests against the
            // shape from the last paint.
            _pathGeometry = GetPathGeometry();
            // A selected callout always shows its outline, even when the border is hidden. An
            // unselected one with a hidden border gets fill only, or nothing at all when the brush
            // is null.
            if (BorderVisible || IsSelected)
            {
                drawingContext.DrawGeometry(backgoundBrush, _linePen, _pathGeometry);
            }
            else if (backgoundBrush != null)
            {
                drawingContext.DrawGeometry(backgoundBrush, null, _pathGeometry);
            }
        }

        /// <summary>
        /// Builds one closed figure. It starts at the lead point, runs to where the tail meets the
        /// box, traces the rounded box clockwise on screen (Y grows downward), and returns to the
        /// lead point. The branch taken depends on which of eight regions around the box holds the
        /// lead point.
        /// </summary>
        private PathGeometry GetPathGeometry()
        {
            // Every branch below appends to this figure; the last segment added after the branches
            // closes it back to the lead point.
            var pathFigure = new PathFigure();

            pathFigure.StartPoint = _firstPoint;

            // Case 1, lead point above-left: the tail replaces the top-left corner arc. It joins
            // the top edge at Left+r and the left edge at Top+r, and the remaining three corners
            // are rounded.
            if (_firstPoint.X <= TextTargetRectangle.Left && _firstPoint.Y <= TextTargetRectangle.Top)
            {
                //1

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), true));

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius),new Size(_radius,_radius), 0, false, SweepDirection.Clockwise,true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
               

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
            }
            else if (_firstPoint.X <= TextTargetRectangle.Left && _firstPoint.Y > TextTargetRectangle.Top && _firstPoint.Y < TextTargetRectangle.Bottom)
            {
                //2

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + TextTargetRectangle.Height / 2 - _radius), true));

                // Case 2, lead point to the left within the box's height: the tail base is centred
                // on the left edge. With Top 50, Height 30 and r 6, it spans Y 59 to 71, and the
                // trace runs up from 59 and around back down to 71.
                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + TextTargetRectangle.Height / 2 + _radius), true));

            }


            else if (_firstPoint.X <= TextTargetRectangle.Left && _firstPoint.Y >= TextTargetRectangle.Bottom)
            {
                //3
                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), true));

                // Case 3, lead point below-left: the tail replaces the bottom-left corner, leaving
                // the left edge at Bottom-r and coming back along the bottom edge at Left+r.
                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));


            }
            else if (_firstPoint.X > TextTargetRectangle.Left && _firstPoint.Y >= TextTargetRectangle.Bottom && _firstPoint.X < TextTargetRectangle.Right)
            {
                //4
                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + TextTargetRectangle.Width / 2 - _radius, TextTargetRectangle.Bottom), true));


                // Case 4, lead point below within the box's width: the tail base is centred on the
                // bottom edge. With Left 100 and Width 80 it spans X 134 to 146, and the trace
                // runs leftward first.
                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + TextTargetRectangle.Width / 2 + _radius, TextTargetRectangle.Bottom), true));
            }
            else if (_firstPoint.X >= TextTargetRectangle.Right && _firstPoint.Y >= TextTargetRectangle.Bottom)
            {
                //5

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), true));

                // Case 5, lead point below-right: the tail replaces the bottom-right corner,
                // leaving the bottom edge at Right-r and coming back down the right edge at
                // Bottom-r.
                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                

            }

            else if (_firstPoint.X >= TextTargetRectangle.Right && _firstPoint.Y > TextTargetRectangle.Top && _firstPoint.Y < TextTargetRectangle.Bottom)
            {
                //6
                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + TextTargetRectangle.Height / 2 +_radius), true));

                // Case 6, lead point to the right within the box's height: the tail base is
                // centred on the right edge, running down from mid+r and returning at mid-r.
                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + TextTargetRectangle.Height / 2 - _radius), true));


            }
            else if (_firstPoint.X > TextTargetRectangle.Right && _firstPoint.Y < TextTargetRectangle.Top)
            {
                //7
                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), true));
                // Case 7, lead point above-right (strictly): the tail replaces the top-right
                // corner, entering the right edge at Top+r and returning along the top edge at
                // Right-r.
                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
            }
            else if (_firstPoint.X > TextTargetRectangle.Left && _firstPoint.X <= TextTargetRectangle.Right && _firstPoint.Y <= TextTargetRectangle.Top)
            {
                //8

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + TextTargetRectangle.Width / 2 + _radius, TextTargetRectangle.Top), true));

                // Case 8, lead point above within the box's width: the tail base is centred on the
                // top edge. The trace runs rightward from mid+r and returns at mid-r.
                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));


                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));

                pathFigure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + TextTargetRectangle.Width / 2 - _radius, TextTargetRectangle.Top), true));
            }

            // Closes the tail back to the lead point. If no branch matched, this single segment is
            // all the figure holds.
            pathFigure.Segments.Add(new LineSegment(_firstPoint, true));
            // The figure is wrapped in a new geometry on each call, so the result can be stored in
            // _pathGeometry without being changed later.
            var pathGeometry = new PathGeometry
            {
                Figures = { pathFigure },
            };

            return pathGeometry;
        }
    }
}
