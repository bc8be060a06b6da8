using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Text.RegularExpressions;

namespace WpfMazeGenerator
{
    /// <summary>
    /// Abstract parent class of all maze shape objects;
    /// </summary>
    public abstract class AbstractMazeShape
    {
        // Hold some info.  _Path is the GUI object used during rendering
        // of the maze

        protected double _Width;
        protected double _Height;
        protected MazeModel _M;
        /// <summary>
        /// Cached clipping geometry. Null means not yet built, and every GetGeometry override tests
        /// it so the geometry is built at most once.
        /// </summary>
        protected System.Windows.Media.Geometry _G;
        /// <summary>
        /// The canvas Path that supplies or displays the outline. Built-in shapes point this at the
        /// window's dummy path instead.
        /// </summary>
        protected System.Windows.Shapes.Path _Path;

        public AbstractMazeShape(MazeModel M, double Width, double Height)
        {
            _Width = Width;
            _Height = Height;
            _M = M;
        }

        /// <summary>
        /// Keeps subclasses from being constructed without a model and size. Every public
        /// constructor here chains to the three-argument one.
        /// </summary>
        protected AbstractMazeShape() { }       // Disallow parameterless const.


        // Derived classes don't need to override this method so long as
        // they are named MazeShape{subtype} and the Canvas has a
        // corresponding child object named {subtype}.  If either of
        // these conditions are violated, the derived class must override
        // this method, as UnspecializedMazeShape does.

        /// <summary>
        /// Default method of returning the needed shape object.  Override
        /// this method if this naming convention described above does not
        /// hold at your site.
        /// </summary>
        /// <returns>Path object for use as a mask
        ///     for this maze instance</returns>
        public virtual Geometry GetGeometry()
        {
            // The lookup runs only once. If no Path matches, _G stays null and the search repeats
            // on the next call.
            if (null == _G)
            {
                Type T = this.GetType();
                string Name = T.FullName;

                // Ex: "WpfMazeGenerator.MazeShapeFish"

                Regex rx = new Regex("WpfMazeGenerator\\.MazeShape(\\S+)");

                // With this pattern a successful match always has exactly two groups (whole match
                // plus the suffix). A failed match also reports two groups, but group 1 is then
                // empty, so the lookup becomes "Path".
                Match m = rx.Match(Name);
                if (null != m.Groups && 2 == m.Groups.Count)
                {
                    string TargetName = m.Groups[1].ToString();

                    // Assumes the render canvas sits directly inside a Canvas that also holds the
                    // named outline Paths. Any other parent type throws InvalidCastException.
                    Canvas C = (Canvas)_M.RenderCanvas.Parent;
                    foreach (object o in C.Children)
                    {
                        Path p = o as Path;
                        if (null != p)
                        {
                            // For example, MazeShapeFish looks for a Path named "FishPath". If
                            // several Paths share the name, the last one in child order wins.
                            if (p.Name == TargetName + "Path")
                            {
                                _Path = p;
                                // Data that is not a Geometry leaves _G null, so the shape gets no
                                // mask.
                                _G = _Path.Data as Geometry;
                            }
                        }
                    }
                }
            }

            return _G;
        }


        /// <summary>
        /// Make the object being managed here appear as the outline being
        /// used as a mask for the generated maze image.
        /// </summary>
        public virtual void MakeVisible()
        {
            // Make all other Paths invisible
            if (null != _Path)
            {
                // Only siblings within the same Canvas are hidden. If _Path has no Canvas parent,
                // only _Path itself is restyled.
                Canvas Parent = _Path.Parent as Canvas;

                if (null != Parent)
                {
                    foreach (object o in Parent.Children)
                    {
                        Path p = o as Path;
                        if (null != p)
                        {
                            if (p != _Path)
                                p.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }

            if (null != _Path)
            {
                _Path.Visibility = Visibility.Visible;
                // Shows the outline as a translucent, unfilled stroke at its own coordinates.
                // Stretch.None keeps it aligned with the geometry used for clipping.
                _Path.StrokeThickness = 6;
                _Path.Stretch = System.Windows.Media.Stretch.None;
                _Path.Opacity = 0.6;
                _Path.Fill = null;
            }
        }

        /// <summary>
        /// Virtual, but the derived classes are encouraged to call this
        /// method.  Defines points that all paths should touch;
        /// important to prevent areas from being left outside, for
        /// example)
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="Finis"></param>

        public virtual void SetEndpoints(ref CellCoordinates Start,
            ref CellCoordinates Finis)
        {
            // Start is searched row by row from the top, and Finis from the bottom row upward.
            // Either point keeps its last loop value if no cell qualifies.
            bool Done;

            // First, try the general case.
            // First, find a starting point not too far up and not too far
            // toward to the right
            Done = false;
            for (Start.Y = 0; Start.Y < _M.SouthernMostWall && !Done;
                ++Start.Y)
            {
                // The allowed start column widens as the row moves down. For example, with
                // WesternMostWall 2, _Width 40 and SouthernMostWall 20, row 5 gives MaxX = 2 +
                // (int)(40 * 0.35) + 1 = 17.
                int MaxX = _M.WesternMostWall +
                    (int)(_M._Width * (1.4 * Start.Y / _M.SouthernMostWall))
                    + 1;

                // Clamped so the diagonal neighbour checked below (X + 1) stays within the grid
                // width.
                if (MaxX > _M._Width - 1)
                    MaxX = _M._Width - 1;

                for (Start.X = 0; Start.X < MaxX; ++Start.X)
                {
                    // Make sure this cell is within the bounds of the maze
                    if (_M.IsCellWithinBoundary(Start.X, Start.Y))
                    {
                        // If it's fully bounded, then find any adjacent
                        // cell which is not fully bounded
                        if (_M.IsCellFullyBounded(Start.X, Start.Y))
                        {
                            // A fully bounded cell is replaced by its diagonal neighbour to the
                            // lower right, but only if that neighbour is inside the outline and
                            // not fully bounded.
                            if (_M.IsCellWithinBoundary(Start.X + 1, Start.Y + 1)
                                && !_M.IsCellFullyBounded(Start.X + 1, Start.Y + 1))
                            {
                                ++Start.X;
                                ++Start.Y;

                                Done = true;
                                break;
                            }
                        }
                        else  // This cell within boundary and not fully bounded?
                        {
                            Done = true;
                            break;
                        }
                    }
                }

                // Needed because the inner break leaves the for statement's ++Start.Y still
                // pending. Breaking here before the increment keeps the chosen row. Relying on the
                // && !Done test alone would advance Y by one.
                if (Done) break;
            }


            // Try to find a suitable ending point
            Done = false;
            // Row 0 is never tried for Finis. The cell above (Y - 1) must also lie inside the
            // outline, which keeps the exit off a one-row sliver.
            for (Finis.Y = _M.SouthernMostWall; Finis.Y > 0 && !Done;
                --Finis.Y)
            {
                // Columns are scanned from the right edge down to a limit that moves left as the
                // row rises. For example, with _Width 40 and SouthernMostWall 20, row 10 stops
                // above column 14.
                int MinX = (int)(_M._Width * (.7 * Finis.Y /
                    _M.SouthernMostWall));

                for (Finis.X = _M._Width - 1; Finis.X > MinX;
                    --Finis.X)
                {
                    if (_M.IsCellWithinBoundary(Finis.X, Finis.Y) &&
                        _M.IsCellWithinBoundary(Finis.X, Finis.Y - 1) &&
                        !_M.IsCellFullyBounded(Finis.X, Finis.Y))
                    {
                        Done = true;
                        break;
                    }
                }

                // Returning here skips the outer loop's --Finis.Y, so the found row is kept.
                if (Done) return;
            }
        }             // virtual void SetEndpoints()

    }              // public abstract class AbstractMazeShape
   

    //=================================
    // Specialized implementations
    //=================================

    /// <summary>
    /// For unspecialized shape subclass
    /// </summary>
    public sealed class UnspecializedMazeShape : AbstractMazeShape
    {
        /// <summary>
        /// The enum name of the requested flavor. The outline Path is then expected to be named
        /// this plus "Path".
        /// </summary>
        private string _ShapeName;

        public UnspecializedMazeShape(string ShapeName, MazeModel M,
            double Width, double Height)
            : base(M, Width, Height)
        {
            _ShapeName = ShapeName;
        }

        /// <summary>
        /// Needed because the class name does not follow the MazeShape{name} pattern the base
        /// lookup parses. The Path search is otherwise the same.
        /// </summary>
        public override Geometry GetGeometry()
        {
            if (null == _G)
            {
                Canvas C = (Canvas)_M.RenderCanvas.Parent;
                foreach (object o in C.Children)
                {
                    Path p = o as Path;
                    if (null != p)
                    {
                        if (p.Name == _ShapeName + "Path")
                        {
                            _Path = p;
                            _G = _Path.Data as Geometry;
                        }
                    }
                }
            }

            return _G;
        }


    }





    /// <summary>
    /// Do-nothing, rectangle class
    /// </summary>
    public class MazeShapeRectangle : AbstractMazeShape
    {
        // Constructor
        public MazeShapeRectangle(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }


        /// <summary>
        /// Returns a geometry object appropriate for a rectangular path
        /// </summary>
        /// <returns>If not yet created, does so, while assigning to
        /// _Path.Data and _G</returns>
        public override Geometry GetGeometry()
        {
            if (null == _G)
            {
                // We don't use the provided _Path, because we don't
                // need one; we don't even need to display anything - the
                // maze will be rectangular without one.  We do need to
                // keep a dummy callable for the sake of the caller in
                // renderMaze.  See comments in MazeModel constructor.
                _Path = _M.ParentWindow.DummyPath;
                
                // The rectangle covers exactly the maze's pixel area, so clipping with it removes
                // nothing.
                _G = new RectangleGeometry(new Rect(0, 0, _Width, _Height));
            }

            return _G;
        }


        /// <summary>
        /// Overridden
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="Finis"></param>
        public override void SetEndpoints(ref CellCoordinates Start,
            ref CellCoordinates Finis)
        {
            // The opposite corners are inside every rectangular grid, so no search is needed.
            Start.X = Start.Y = 0;
            Finis.X = _M._Width - 1;
            Finis.Y = _M._Height - 1;
        }
        
    }      // public class MazeShapeRectangle : AbstractMazeShape


    /// <summary>
    /// Class for quasi-circular mazes
    /// </summary>
    public class MazeShapeCircle : AbstractMazeShape
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="M">MazeModel object within which the mask for this
        /// object will reside</param>
        /// <param name="Width">Width and height of the maze.  Mask
        /// circumscribes this region but does not extend beyond
        /// it.</param>
        public MazeShapeCircle(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }


        /// <summary>
        /// Returns a geometry object appropriate for a circular mask
        /// </summary>
        /// <returns>If not yet created, does so, while assigning to
        /// _Path.Data and _G</returns>
        public override Geometry GetGeometry()
        {
            if (null == _G)
            {
                _Path = _M.ParentWindow.DummyPath;
                EllipseGeometry eg = new EllipseGeometry();
                // The ellipse is inscribed in the maze area, so its radii differ when Width and
                // Height differ.
                eg.Center = new Point(_Width / 2, _Height / 2);
                eg.RadiusX = _Width / 2;
                eg.RadiusY = _Height / 2;

                _G = eg;
            }

            return _G;
        }

        /// <summary>
        /// Overridden
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="Finis"></param>
        public override void SetEndpoints(ref CellCoordinates Start,
            ref CellCoordinates Finis)
        {
            // Integer division, so a width of 30 gives column 7. Start is the first in-bounds cell
            // down that column. If none exists, Y ends at _Height.
            Start.X = _M._Width / 4;

            // Go down the left side of the circular mask and find
            // something that's not CellOutOfBounds for Start
            for (Start.Y = 0; Start.Y < _M._Height; ++Start.Y)
                if (_M.IsCellWithinBoundary(Start.X, Start.Y))
                    break;

            Finis.X = 3 * _M._Width / 4;

            // Go up the right side of the circular mask and find
            // something that's not CellOutOfBounds for Finis
            for (Finis.Y = _M._Height - 1; Finis.Y > 1; --Finis.Y)
                if (_M.IsCellWithinBoundary(Finis.X, Finis.Y))
                    return;
        }
    }           // public class MazeShapeCircle : AbstractMazeShape



    /// <summary>
    /// Class for horizontally elongated spindles
    /// </summary>
    public abstract class AbstractWideMazeShape : AbstractMazeShape
    {
        /// <summary>
        /// Base for wide shapes. Start is taken from the left quarter of the top half, and Finis
        /// from the right quarter.
        /// </summary>
        public AbstractWideMazeShape(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }

        /// <summary>
        /// Overridden
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="Finis"></param>
        public override void SetEndpoints(ref CellCoordinates Start,
            ref CellCoordinates Finis)
        {
            bool Done;

            // First, try the general case.
            // First, find a starting point not too far up and not too far
            // toward to the right
            Done = false;
            // Column-major search: each column's upper half is scanned before moving right. Unlike
            // the base version, Done sits only in the inner condition, so the `if (Done) break`
            // below is what stops the outer loop.
            for (Start.X = 0; Start.X < _M._Width / 4;
                ++Start.X)
            {
                for (Start.Y = 0; Start.Y < _M._Height / 2 && !Done;
                    ++Start.Y)
                {
                    // Make sure this cell is within the bounds of the maze
                    if (_M.IsCellWithinBoundary(Start.X, Start.Y))
                    {
                        // If it's fully bounded, then find any adjacent
                        // cell which is not fully bounded
                        if (_M.IsCellFullyBounded(Start.X, Start.Y))
                        {
                            if (_M.IsCellWithinBoundary(Start.X + 1, Start.Y + 1)
                                && !_M.IsCellFullyBounded(Start.X + 1, Start.Y + 1))
                            {
                                ++Start.X;
                                ++Start.Y;

                                Done = true;
                                break;
                            }
                        }
                        else  // This cell within boundary and not fully bounded?
                        {
                            Done = true;
                            break;
                        }
                    }
                }

                if (Done) break;
            }


            // Try to find a suitable ending point
            Done = false;
            // _Width * 3 / 4 uses integer arithmetic, so width 30 scans columns 29 down to 23. The
            // bottom row is never chosen.
            for (Finis.X = _M._Width - 1; Finis.X > _M._Width * 3 / 4;
                --Finis.X)
            {
                for (Finis.Y = _M._Height - 2; Finis.Y > 0 && !Done;
                    --Finis.Y)
                {
                    if (_M.IsCellWithinBoundary(Finis.X, Finis.Y) &&
                        !_M.IsCellFullyBounded(Finis.X, Finis.Y))
                    {
                        Done = true;
                        break;
                    }
                }

                // The inner loop's --Finis.Y runs before the && !Done test fails, so Finis.Y is
                // not shifted by this return. The inner break leaves it on the found cell.
                if (Done) return;
            }
        }      // public override void SetEndpoints()
    }         // public abstract class AbstractWideMazeShape : AbstractMazeShape

    //
    //  Concrete implementations of AbstractWideMazeShape follow
    //

    /// <summary>
    /// Cross
    /// </summary>
    public class MazeShapeCross : AbstractWideMazeShape
    {
        /// <summary>
        /// The bar inset on each side. The outline also hard-codes 0.74, which is exactly 1 -
        /// _Ratio, so changing _Ratio alone makes the cross asymmetric.
        /// </summary>
        private const double _Ratio = .26;      // Bar size relative to width/height

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="M">MazeModel object within which the mask for this
        /// object will reside</param>
        /// <param name="Width">Width and height of the maze.  Mask
        /// circumscribes this region but does not extend beyond
        /// it.</param>
        public MazeShapeCross(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }


        /// <summary>
        /// Returns a geometry object appropriate for a cross
        /// </summary>
        /// <returns>If not yet created, does so, while assigning to
        /// _Path.Data and _G</returns>
        public override Geometry GetGeometry()
        {
            if (null == _G)
            {
                // See comments in MazeShapeRectangle::GetGeometry
                _Path = _M.ParentWindow.DummyPath;

                // Consecutive pairs of doubles representing the X and Y
                // of the segment end points (for LineSegments).
                double[] LineSegsEndPts =
                    { 
                        _Width * _Ratio, _Height * _Ratio,
                        0, _Height * _Ratio,
                        0, _Height * 0.74,
                        _Width * _Ratio, _Height * 0.74,
                        _Width * _Ratio, _Height,
                        _Width * 0.74, _Height,
                        _Width * 0.74, _Height * .74,
                        _Width, _Height * .74,
                        _Width, _Height * _Ratio,
                        _Width * 0.74, _Height * _Ratio,
                        _Width * 0.74, 0,
                        _Width * _Ratio, 0
                    };

                // Twelve vertices, and each one becomes a LineSegment. The figure starts at the
                // last vertex, so the final segment returns to the start point and the outline
                // closes without setting IsClosed.
                LineSegment[] EachLine = new LineSegment[LineSegsEndPts.Length / 2];

                PathSegmentCollection PSC = new PathSegmentCollection();
                for (int eachline = 0; eachline < EachLine.Length; ++eachline)
                {
                    EachLine[eachline] = new LineSegment();
                    EachLine[eachline].Point = new Point(
                        LineSegsEndPts[eachline * 2],
                        LineSegsEndPts[eachline * 2 + 1]);

                    PSC.Add(EachLine[eachline]);
                }
                
                // Convert our list to one usable by PathFigure
                PathFigure myPathFigure = new PathFigure();
                // Must equal the last entry of LineSegsEndPts, or the outline would have a gap or
                // an extra edge.
                myPathFigure.StartPoint = new Point(_Width * _Ratio, 0);
                myPathFigure.Segments = PSC;

                PathFigureCollection temp = new PathFigureCollection();
                temp.Add(myPathFigure);
                
                // Create the final geometry object
                PathGeometry myPathGeometry = new PathGeometry();
                myPathGeometry.Figures = temp;

                _G = myPathGeometry;
            }

            return _G;
        }
    }


    /// <summary>
    /// Crescent, sort of
    /// </summary>
    public class MazeShapeCrescent : AbstractMazeShape
    {
        // Constructor
        public MazeShapeCrescent(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }

        /// <summary>
        /// Sorry about lack of derivation, here, but this seems to be the
        /// only way to get starting and ending points;  fixed offsets
        /// are required.
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="Finis"></param>
        public override void SetEndpoints(ref CellCoordinates Start,
            ref CellCoordinates Finis)
        {
            // Start is the rightmost in-bounds cell of the topmost row, and Finis the rightmost
            // in-bounds cell of the lowest row, both excluding the edge rows.
            bool Done;

            // First, try the general case.
            // First, find a starting point not too far up and not too far
            // toward to the right
            Done = false;
            for (Start.Y = 1; Start.Y < _M._Height - 1 && !Done;
                ++Start.Y)
            {
                for (Start.X = _M._Width - 1; Start.X > 0;
                    --Start.X)
                {
                    // Make sure this cell is within the bounds of the maze
                    if (_M.IsCellWithinBoundary(Start.X, Start.Y))
                    {
                        Done = true;
                        break;
                    }
                }

                // Breaks before the outer increment so Start.Y keeps the matched row.
                if (Done) break;
            }


            // Try to find a suitable ending point
            Done = false;
            for (Finis.Y = _M._Height - 2; Finis.Y > 0 && !Done;
                --Finis.Y)
            {
                for (Finis.X = _M._Width - 1; Finis.X > 0;
                    --Finis.X)
                {
                    if (_M.IsCellWithinBoundary(Finis.X, Finis.Y))
                    {
                        Done = true;
                        break;
                    }
                }

                if (Done) return;
            }
        }      // public override void SetEndpoints()
    }         // MazeShapeCrescent


    /// <summary>
    /// S-shaped
    /// </summary>
    public class MazeShapeS : AbstractMazeShape
    {
        // Constructor
        public MazeShapeS(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }

        /// <summary>
        /// Fixed fractional offsets must be used
        /// because the shape is not clearly one aspect ratio or another
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="Finis"></param>
        public override void SetEndpoints(ref CellCoordinates Start,
            ref CellCoordinates Finis)
        {
            bool Done;

            // First, try the general case.
            // First, find a starting point not too far up and not too far
            // toward to the right
            Done = false;
            // Start is searched upward from 38% of the height, scanning right to left in the
            // rightmost 28% of the columns. Finis is searched downward from 62%, in the leftmost
            // 28%.
            int MinYStart = (int)(_M._Height * .38);

            // Stops above row 1. If nothing qualifies, Start.Y ends at 1 and Start.X at the column
            // limit.
            for (Start.Y =
                MinYStart;
                Start.Y > 1 && !Done;
                --Start.Y)
            {
                int MinXStart = (int)(_M._Width * .72);

                for (Start.X = _M._Width - 1; Start.X > MinXStart;
                    --Start.X)
                {
                    // Make sure this cell is within the bounds of the maze
                    if (_M.IsCellWithinBoundary(Start.X, Start.Y))
                    {
                        Done = true;
                        break;
                    }
                }

                if (Done) break;
            }


            // Try to find a suitable ending point
            Done = false;
            int MaxYFinis = (int)(_M._Height * .62);
            for (Finis.Y = MaxYFinis; Finis.Y < _M._Height && !Done;
                ++Finis.Y)
            {
                int MaxXFinis = (int)(_M._Width * .28);

                for (Finis.X = 0; Finis.X < MaxXFinis;
                    ++Finis.X)
                {
                    if (_M.IsCellWithinBoundary(Finis.X, Finis.Y))
                    {
                        Done = true;
                        break;
                    }
                }

                if (Done) return;
            }
        }      // public override void SetEndpoints()

    }         // public class MazeShapeS : AbstractMazeShape





    /// <summary>
    /// Implements a rotated J
    /// </summary>
    public class MazeShapeJ : AbstractMazeShape
    {
        // Constructor
        public MazeShapeJ(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }

        /// <summary>
        /// Fixed fractional offsets must be used
        /// because the shape is not clearly one aspect ratio or another
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="Finis"></param>
        public override void SetEndpoints(ref CellCoordinates Start,
            ref CellCoordinates Finis)
        {
            bool Done;

            // First, try the general case.
            // First, find a starting point near the top
            Done = false;
            // Start is the top rows (under 38% of the height) at the right, and Finis from 62% of
            // the height downward at the left. For example, height 50 gives rows 0 to 18 for Start
            // and rows from 31 for Finis.
            int MaxYStart = (int)(_M._Height * .38);

            for (Start.Y = 0; Start.Y < MaxYStart && !Done;
                ++Start.Y)
            {
                int MinXStart = (int)(_M._Width * .7);

                for (Start.X = _M._Width - 1; Start.X > MinXStart;
                    --Start.X)
                {
                    // Make sure this cell is within the bounds of the maze
                    if (_M.IsCellWithinBoundary(Start.X, Start.Y))
                    {
                        Done = true;
                        break;
                    }
                }

                if (Done) break;
            }


            // Try to find a suitable ending point
            Done = false;
            int MinYFinis = (int)(_M._Height * .62);
            for (Finis.Y = MinYFinis; Finis.Y < _M._Height && !Done;
                ++Finis.Y)
            {
                int MaxXFinis = (int)(_M._Width * .28);

                for (Finis.X = 0; Finis.X < MaxXFinis;
                    ++Finis.X)
                {
                    if (_M.IsCellWithinBoundary(Finis.X, Finis.Y))
                    {
                        Done = true;
                        break;
                    }
                }

                if (Done) return;
            }
        }      // public override void SetEndpoints()
    }         // public class MazeShapeJ : AbstractMazeShape






    /// <summary>
    /// Implements an outline of the letter 'A'
    /// </summary>
    public class MazeShapeA : AbstractMazeShape
    {
        // Constructor
        public MazeShapeA(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }

        /// <summary>
        /// Fixed fractional offsets must be used
        /// because the shape is not clearly one aspect ratio or another
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="Finis"></param>
        public override void SetEndpoints(ref CellCoordinates Start,
            ref CellCoordinates Finis)
        {
            bool Done;

            // First, try the general case.
            // First, find a starting point not too far up and not too far
            // toward to the right
            Done = false;
            // Both endpoints come from the bottom 30% of the rows: Start at the left and Finis at
            // the right. For example, height 50 searches rows 49 down to 36.
            int MaxYStart = (int)(_M._Height * .7);
            for (Start.Y =
                _M._Height - 1;
                Start.Y > MaxYStart && !Done;
                --Start.Y)
            {
                int MinXStart = (int)(_M._Width * .3);

                for (Start.X = 0; Start.X < MinXStart;
                    ++Start.X)
                {
                    // Make sure this cell is within the bounds of the maze
                    if (_M.IsCellWithinBoundary(Start.X, Start.Y))
                    {
                        Done = true;
                        break;
                    }
                }

                if (Done) break;
            }


            // Try to find a suitable ending point
            Done = false;
            int MaxYFinis = (int)(_M._Height * .7);
            for (Finis.Y = _M._Height - 1;
                Finis.Y > MaxYFinis && !Done;
                --Finis.Y)
            {
                int MaxXFinis = (int)(_M._Width * .7);

                for (Finis.X = _M._Width - 1; Finis.X > MaxXFinis;
                    --Finis.X)
                {
                    if (_M.IsCellWithinBoundary(Finis.X, Finis.Y))
                    {
                        Done = true;
                        break;
                    }
                }

                if (Done) return;
            }
        }      // public override void SetEndpoints()
    }         // public class MazeShapeA : AbstractMazeShape



    /// <summary>
    /// Implements an outline of a dove
    /// </summary>
    public class MazeShapePeace : AbstractMazeShape
    {
        // Constructor
        public MazeShapePeace(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }

        /// <summary>
        /// Fixed fractional offsets must be used
        /// because the shape is not clearly one aspect ratio or another
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="Finis"></param>
        public override void SetEndpoints(ref CellCoordinates Start,
            ref CellCoordinates Finis)
        {
            bool Done;

            // First, try the general case.
            // First, find a starting point not too far up and not too far
            // toward to the right
            Done = false;
            // Both endpoints come from the top 28% of the rows. Start is from the left 48% of the
            // columns, and Finis scans right to left down to column 52%.
            int MaxYStart = (int)(_M._Height * .28);
            for (Start.Y = 0; Start.Y < MaxYStart && !Done;
                    ++Start.Y)
            {
                int MaxXStart = (int)(_M._Width * .48);

                for (Start.X = 0; Start.X < MaxXStart;
                    ++Start.X)
                {
                    // Make sure this cell is within the bounds of the maze
                    if (_M.IsCellWithinBoundary(Start.X, Start.Y))
                    {
                        Done = true;
                        break;
                    }
                }

                if (Done) break;
            }


            // Try to find a suitable ending point
            Done = false;
            int MaxYFinis = (int)(_M._Height * .28);
            for (Finis.Y = 0; Finis.Y < MaxYFinis && !Done;
                ++Finis.Y)
            {
                int MinXFinis = (int)(_M._Width * .52);

                for (Finis.X = _M._Width - 1; Finis.X > MinXFinis;
                    --Finis.X)
                {
                    if (_M.IsCellWithinBoundary(Finis.X, Finis.Y))
                    {
                        Done = true;
                        break;
                    }
                }

                if (Done) return;
            }
        }      // public override void SetEndpoints()

    }    // MazeShapePeace::public class MazeShapePeace : AbstractMazeShape


    /// <summary>
    /// Base for tall shapes. Start is searched in the top 40% within the middle columns (20% to
    /// 80%). Finis is the rightmost in-bounds cell of the lowest row that has one.
    /// </summary>
    public abstract class AbstractTallMazeShape : AbstractMazeShape
    {
        public AbstractTallMazeShape(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }

        /// <summary>
        /// Fixed fractional offsets must be used
        /// because the shape is not clearly one aspect ratio or another
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="Finis"></param>
        public override void SetEndpoints(ref CellCoordinates Start,
            ref CellCoordinates Finis)
        {
            bool Done;

            // First, try the general case.
            // First, find a starting point not too far up and not too far
            // toward to the right
            Done = false;
            for (Start.Y = 0; Start.Y < (int) (_M._Height * .4) && !Done;
                    ++Start.Y)
            {
                // For example, width 40 scans columns 8 through 31. The bounds are recomputed each
                // pass but stay constant.
                for (Start.X = (int) (_M._Width * .2); Start.X < (int) (_M._Width * .8);
                    ++Start.X)
                {
                    // Make sure this cell is within the bounds of the maze
                    if (_M.IsCellWithinBoundary(Start.X, Start.Y))
                    {
                        Done = true;
                        break;
                    }
                }

                if (Done) break;
            }


            // Try to find a suitable ending point
            Done = false;
            // Row 0 and column 0 are never tried for Finis.
            for (Finis.Y = _M._Height - 1; Finis.Y > 0 && !Done;
                --Finis.Y)
            {
                for (Finis.X = _M._Width - 1; Finis.X > 0;
                    --Finis.X)
                {
                    if (_M.IsCellWithinBoundary(Finis.X, Finis.Y))
                    {
                        Done = true;
                        break;
                    }
                }

                if (Done) return;
            }
        }      // public override void SetEndpoints()
    }    // public abstract class AbstractTallMazeShape : AbstractMazeShape


    /// <summary>
    /// Implements an outline of a Christmas tree
    /// </summary>
    public class MazeShapeXmasTree : AbstractTallMazeShape
    {
        // Constructor
        public MazeShapeXmasTree(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }

    }    // public class MazeShapeXmasTree : AbstractTallMazeShape




    /// <summary>
    /// Implements an outline of a Jack-O-Lantern
    /// </summary>
    public class MazeShapeJackOLantern : AbstractTallMazeShape
    {
        // Constructor
        public MazeShapeJackOLantern(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }

    }         // public class MazeShapeJackOLantern : AbstractTallMazeShape


    /// <summary>
    /// Car
    /// </summary>
    public class MazeShapeCar : AbstractWideMazeShape
    {
        public MazeShapeCar(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }
    }         // public class MazeShapeCar : AbstractWideMazeShape



    public class MazeShapeShark : AbstractWideMazeShape
    {
        public MazeShapeShark(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }

    }      // public class MazeShapeShark : AbstractWideMazeShape



    /// <summary>
    /// Implements an outline of a pickup truck
    /// </summary>
    public class MazeShapePickup : AbstractWideMazeShape
    {
        // Constructor
        public MazeShapePickup(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }
    }    // public class MazeShapePickup : AbstractWideMazeShape


    /// <summary>
    /// Implements an outline of a fish
    /// </summary>
    public class MazeShapeFish : AbstractWideMazeShape
    {
        // Constructor
        public MazeShapeFish(MazeModel M, double Width, double Height)
            : base(M, Width, Height) { }
    }      // public class MazeShapeFish : AbstractWideMazeShape

}
