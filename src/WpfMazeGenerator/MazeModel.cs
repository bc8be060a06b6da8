/*
 * Builds, draws and solves a grid maze on a WPF Canvas, either as a full rectangle or clipped to
 * the fill area of a shape's geometry. Generation is a randomized depth-first carve that uses an
 * explicit stack. Each visit to a cell raises OnVisitCell, and RenderCell, subscribed in the
 * constructor, redraws that cell's wall lines and records which sides are borders.
 * GetPossibleDirectionsForSolutionPath later reads those border flags, so drawing and generation
 * depend on each other. Solve requires a finished Generate. It runs a recursive depth-first search
 * toward the finish, and its handlers extend a green solution path and a grey dead-end path as the
 * search visits and backtracks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Threading;
using System.Threading;

namespace WpfMazeGenerator
{
    public class MazeModel
    {
        /// <summary>
        /// Per-cell state, shared between generation, solving and drawing. Wall bits start as all
        /// four and are cleared as passages are carved. Border bits are added only by RenderCell.
        /// </summary>
        protected class Cell
        {
            public int X;
            public int Y;
            /// <summary>
            /// Direction bits for each side the solver has already left this cell through, so that
            /// side is not tried twice.
            /// </summary>
            public CompassDirection SolutionPathTried;
            /// <summary>
            /// Sides that touch the grid edge or a cell outside the shape; generation never carves
            /// through these.
            /// </summary>
            public CompassDirection Border;
            public CompassDirection Walls;
            bool _VisitedDuringGeneration = false;
            /// <summary>
            /// The Line shapes currently drawn for each side, or null when no line is held for that
            /// side.
            /// </summary>
            Line _n, _w, _s, _e;
            /// <summary>
            /// The solution-path segment that ends at this cell's centre; OnVisitCell_WhileSolving
            /// sets it and OnBacktrack_WhileSolving reads it.
            /// </summary>
            System.Windows.Media.LineSegment _pathSegment;

            private Cell() { }

            public Cell(int x, int y)
            {
                X = x;
                Y = y;
                // Every cell starts fully walled; carving only ever clears bits.
                Walls = CompassDirection.All;
                Border = CompassDirection.None;
            }


            public bool VisitedDuringGeneration
            {
                get { return _VisitedDuringGeneration; }
                set { _VisitedDuringGeneration = value; }
            }


            /// <summary>
            /// True only if every bit of d is set, so IsBorder(All) requires borders on all four
            /// sides.
            /// </summary>
            public bool IsBorder(CompassDirection d)
            {
                return (this.Border & d) == d;
            }

            public void SetBorder(CompassDirection d)
            {
                this.Border |= d;
            }

            public void UnsetBorder()
            {
                this.Border = CompassDirection.None;
            }


            /// <summary>
            /// Clears only the given bits; for example, a cell with all walls that loses North
            /// keeps West, South and East.
            /// </summary>
            public void RemoveWall(CompassDirection wallToErase)
            {
                this.Walls = this.Walls & ~wallToErase;
            }

            /// <summary>
            /// Like IsBorder, a multi-bit argument returns true only when every bit is present.
            /// </summary>
            public bool WallExists(CompassDirection wallToCheck)
            {
                return (this.Walls & wallToCheck) == wallToCheck;
            }

            public bool PathTraversed(CompassDirection directionToCheck)
            {
                return ((this.SolutionPathTried & directionToCheck) == directionToCheck);
            }

            public Line NorthWall { get { return _n; } set { _n = value; } }
            public Line WestWall { get { return _w; } set { _w = value; } }
            public Line SouthWall { get { return _s; } set { _s = value; } }
            public Line EastWall { get { return _e; } set { _e = value; } }
            public System.Windows.Media.LineSegment PathSegment { get { return _pathSegment; } set { _pathSegment = value; } }
        }


        /// <summary>
        /// Start and finish cells, filled in by the maze shape through EmitEndpoints at the end of
        /// Generate.
        /// </summary>
        CellCoordinates _Start, _Finis;
        public int _Width, _Height;
        bool _Animate = false;
        Random _rnd = new Random();
        double _CellWidthInPix, _CellHeightInPix;
        Cell[,] _Cells;
        /// <summary>
        /// Tri-state cache for the shape test: null means not yet computed, otherwise it holds the
        /// stored answer. It is unused for rectangles.
        /// </summary>
        System.Nullable<bool>[,] _CellWithinBoundary;
        bool _Generated = false, _Solved = false;
        System.Windows.Shapes.Path _SolutionPath, _NotSolutionPath;

        /// <summary>
        /// -1 means the per-cell pixel size has not yet been computed by UnitX or UnitY.
        /// </summary>
        double _UnitX = -1, _UnitY = -1;

        /// <summary>
        /// Fixed order East, South, West, North; the random choice in Generate indexes into this
        /// order.
        /// </summary>
        private static IEnumerable<CompassDirection> DirectionsEnum
        {
            get
            {
                yield return CompassDirection.East;
                yield return CompassDirection.South;
                yield return CompassDirection.West;
                yield return CompassDirection.North;
            }
        }

        public event CellVisitedEventHandler OnVisitCell;
        public event CellVisitedEventHandler OnBacktrack;

        /// <summary>
        /// Counts how many of the four single directions are set in dir. For example, North|East
        /// gives 2, and None gives 0.
        /// </summary>
        int CountDirections(CompassDirection dir)
        {
            int n = 0;
            foreach (CompassDirection d in MazeModel.DirectionsEnum)
            {
                if ((dir & d) == d) n++;
            }
            return n;
        }


        /// <summary>
        /// Running count of fired events; it only drives how often the animation pumps the
        /// dispatcher.
        /// </summary>
        int EventCount = 0;
        /// <summary>
        /// Sets the grid size and bounding box, loads or creates the boundary table, and computes
        /// pixel sizes from the canvas. It builds the shape from the canvas size and subscribes
        /// RenderCell, so every visit event draws the visited cell.
        /// </summary>
        public MazeModel(MazeShapeEnum flavor, int width, int height, Canvas canvas)
        {
            _Width = width;
            _Height = height;
            _Cells = new Cell[_Width, _Height];
            _Flavor = flavor;

            // EasternMostWall=-1 means that there is no wall. 
            if (_Flavor == MazeShapeEnum.Rectangle)
            {
                this.EasternMostWall = _Width - 1;
                this.WesternMostWall = 0;
                this.NorthernMostWall = 0;
                this.SouthernMostWall = _Height - 1;
            }
            else
            {
                // Start values that are replaced by the first in-boundary cell found: -1 for the
                // maxima and a large number for the minima.
                this.EasternMostWall = -1;
                this.WesternMostWall = 999999;
                this.NorthernMostWall = 999999;
                this.SouthernMostWall = -1;

                // A cached table for the same shape and size skips the geometry tests. The
                // bounding box is rebuilt here from the table's true entries, because
                // IsCellWithinBoundary only widens the bounds when it computes a new answer.
                if (BoundaryCacheSingleton.Instance.Match(flavor, _Width, _Height))
                {
                    _CellWithinBoundary = BoundaryCacheSingleton.Instance.CachedTable;
                    // fill in the new W->E,N->S bounds. 
                    for (int i = 0; i < _Width; i++)
                        for (int j = 0; j < _Height; j++)
                            if (this.IsCellWithinBoundary(i, j))
                            {
                                if (i < this.WesternMostWall) this.WesternMostWall = i;
                                if (i > this.EasternMostWall) this.EasternMostWall = i;
                                if (j < this.NorthernMostWall) this.NorthernMostWall = j;
                                if (j > this.SouthernMostWall) this.SouthernMostWall = j;
                            }
                }
                else
                {
                    // A fresh all-null table is registered with the cache before any entry is
                    // filled; entries are then computed lazily by IsCellWithinBoundary.
                    _CellWithinBoundary = new bool?[_Width, _Height];
                    BoundaryCacheSingleton.Instance.Remember(flavor, _Width, _Height, _CellWithinBoundary);
                }
            }

            _RenderCanvas = canvas;
            // Pixel size of one cell; for example, a 400x300 canvas with a 20x15 grid gives 20x20
            // pixels.
            _CellHeightInPix = _RenderCanvas.Height / _Height;
            _CellWidthInPix = _RenderCanvas.Width / _Width;
            _MazeShape = MazeShapeFactory.Create(_Flavor, this, _RenderCanvas.Width, _RenderCanvas.Height);

            MazeGeometry.GetRenderBounds(new System.Windows.Media.Pen());

            // Every visit event redraws that cell, and this also sets its border bits before
            // generation reads them.
            OnVisitCell += RenderCell;
        }

        public System.Windows.Media.Geometry MazeGeometry
        { get { return _MazeShape.GetGeometry(); } }

        int _SMW, _WMW, _EMW, _NMW;
        public int SouthernMostWall { get { return _SMW; } set { _SMW = value; } }
        public int WesternMostWall { get { return _WMW; } set { _WMW = value; } }
        public int EasternMostWall { get { return _EMW; } set { _EMW = value; } }
        public int NorthernMostWall { get { return _NMW; } set { _NMW = value; } }


        /// <summary>
        /// Walks up the logical parent chain from the canvas's parent until it finds a Window1.
        /// </summary>
        public Window1 ParentWindow
        {
            get
            {
                Window1 w = null;
                FrameworkElement fe = (FrameworkElement)_RenderCanvas.Parent;
                do
                {
                    object o = fe.Parent;
                    w = o as Window1;
                    fe = o as FrameworkElement;
                } while (w == null);

                return w;
            }
        }

        public Canvas RenderCanvas { get { return _RenderCanvas; } }

        /// <summary>
        /// Draws or removes one cell's wall lines to match its Walls bits. Cells outside the
        /// bounding box of in-boundary cells are skipped. Each existing wall gets at most one Line,
        /// reused on later calls, and borders get a thicker stroke.
        /// </summary>
        public void RenderCell(int x, int y)
        {
            if (x < this.WesternMostWall || x > this.EasternMostWall) return;
            if (y < this.NorthernMostWall || y > this.SouthernMostWall) return;

            // This method draws just one cell on the canvas.
            Canvas c = _RenderCanvas;
            Cell current = _Cells[x, y];
            int l, t, r, b;
            // Edges are computed by scaling and truncating, so a cell's right edge equals the next
            // cell's left edge. For example, a 400-pixel canvas with 30 columns gives x=1 the
            // range 13 to 26, and x=2 starts at 26.
            l = (int)((c.Width * ((double)x / (double)_Width)));
            t = (int)((c.Height * ((double)y / (double)_Height)));
            r = (int)((c.Width * ((double)(x + 1) / (double)_Width)));
            b = (int)((c.Height * ((double)(y + 1) / (double)_Height)));

            if (current.WallExists(CompassDirection.North))
            {
                if (current.NorthWall == null)
                {
                    Line line = new Line();
                    line.Stroke = System.Windows.Media.Brushes.Black;
                    line.X1 = l;
                    line.X2 = r;
                    line.Y1 = t;
                    line.Y2 = t;
                    // A north side is a border on the top row or when the cell above lies outside
                    // the shape.
                    if (y == 0 || !this.IsCellWithinBoundary(x, y - 1))
                    {
                        _Cells[x, y].SetBorder(CompassDirection.North);
                    }
                    // Borders are drawn 2 pixels thick and interior walls 1 pixel.
                    line.StrokeThickness = current.IsBorder(CompassDirection.North) ? 2 : 1;
                    c.Children.Add(line);
                    current.NorthWall = line;
                }
            }
            else
            {
                if (current.NorthWall != null)
                {
                    // The carved wall's own line is hidden, and the matching line held by the
                    // neighbour on that side is taken off the canvas.
                    current.NorthWall.Visibility = System.Windows.Visibility.Hidden;
                    current.NorthWall = null;
                    // also delete the southwall for the cell to the north 
                    Cell n = (y > 0) ? _Cells[x, y - 1] : null;
                    if (n != null && n.SouthWall != null)
                    {
                        c.Children.Remove(n.SouthWall);
                        n.SouthWall = null;
                    }
                }
            }

            if (current.WallExists(CompassDirection.West))
            {
                if (current.WestWall == null)
                {
                    Line line = new Line();
                    line.Stroke = System.Windows.Media.Brushes.Black;
                    line.X1 = l;
                    line.X2 = l;
                    line.Y1 = t;
                    line.Y2 = b;
                    if (x == 0 || !this.IsCellWithinBoundary(x - 1, y))
                    {
                        _Cells[x, y].SetBorder(CompassDirection.West);
                    }
                    line.StrokeThickness = _Cells[x, y].IsBorder(CompassDirection.West) ? 2 : 1;
                    c.Children.Add(line);
                    current.WestWall = line;
                }
            }
            else
            {
                if (current.WestWall != null)
                {
                    current.WestWall.Visibility = System.Windows.Visibility.Hidden;
                    current.WestWall = null;
                    // also delete the eastwall for the cell to the west 
                    Cell n = (x > 0) ? _Cells[x - 1, y] : null;
                    if (n != null && n.EastWall != null)
                    {
                        c.Children.Remove(n.EastWall);
                        n.EastWall = null;
                    }
                }
            }

            if (current.WallExists(CompassDirection.South))
            {
                // A south line is created only when no array cell exists below, which happens only
                // on the last row. Interior south edges are drawn as the north wall of the cell
                // below.
                Cell n = ((y + 1) < _Height) ? _Cells[x, y + 1] : null;
                if (n == null)
                {
                    if (current.SouthWall == null)
                    {
                        Line line = new Line();
                        line.Stroke = System.Windows.Media.Brushes.Black;
                        line.X1 = l;
                        line.X2 = r;
                        line.Y1 = b;
                        line.Y2 = b;
                        if (y == _Height - 1 || !this.IsCellWithinBoundary(x, y + 1))
                        {
                            _Cells[x, y].SetBorder(CompassDirection.South);
                        }
                        line.StrokeThickness = _Cells[x, y].IsBorder(CompassDirection.South) ? 2 : 1;
                        c.Children.Add(line);
                        current.SouthWall = line;
                    }
                }
            }
            else
            {
                if (current.SouthWall != null)
                {
                    current.SouthWall.Visibility = System.Windows.Visibility.Hidden;
                    current.SouthWall = null;
                    // also delete the northwall for the cell to the south 
                    Cell n = ((y + 1) < _Height) ? _Cells[x, y + 1] : null;
                    if (n != null && n.NorthWall != null)
                    {
                        c.Children.Remove(n.NorthWall);
                        n.NorthWall = null;
                    }
                }
            }

            if (current.WallExists(CompassDirection.East))
            {
                // As with south, an east line is created only on the last column; interior east
                // edges are drawn as the west wall of the next cell.
                Cell n = (x + 1 < _Width) ? _Cells[x + 1, y] : null;
                if (n == null)
                {
                    if (current.EastWall == null)
                    {
                        Line line = new Line();
                        line.Stroke = System.Windows.Media.Brushes.Black;
                        line.X1 = r;
                        line.X2 = r;
                        line.Y1 = t;
                        line.Y2 = b;
                        if (x == _Width - 1 || !this.IsCellWithinBoundary(x + 1, y))
                        {
                            _Cells[x, y].SetBorder(CompassDirection.East);
                        }
                        line.StrokeThickness = _Cells[x, y].IsBorder(CompassDirection.East) ? 2 : 1;
                        c.Children.Add(line);
                        current.EastWall = line;
                    }
                }
            }
            else
            {
                if (current.EastWall != null)
                {
                    current.EastWall.Visibility = System.Windows.Visibility.Hidden;
                    current.EastWall = null;
                    // also delete the westwall for the cell to the east
                    Cell n = (x + 1 < _Width) ? _Cells[x + 1, y] : null;
                    if (n != null && n.WestWall != null)
                    {
                        c.Children.Remove(n.WestWall);
                        n.WestWall = null;
                    }
                }
            }
        }


        /// <summary>
        /// For shaped mazes, a cell counts as inside only if the shape's fill contains it. The
        /// answer is cached per cell, and each new true answer widens the bounding box.
        /// </summary>
        public bool IsCellWithinBoundary(int i, int j)
        {
            /*
             * Determines if the given cell falls within the boundary of the maze.
             * 
             * In a rectangle, the answer is always true. 
             * In other shapes, the answer depends on the dimensions of the maze.
             * 
             */
            if (_Flavor == MazeShapeEnum.Rectangle) return true;

            // The two corner point checks are cheap and rule out most outside cells before the
            // rectangle test. For example, with 20x20 cells, cell (3,4) probes (60,80) and then
            // (78,98).
            if (_CellWithinBoundary[i, j] == null)
            {
                // try the two corners first - do not generate a test rect. 

                if (!MazeGeometry.FillContains(new Point(_CellWidthInPix * (i), _CellHeightInPix * (j))))
                    _CellWithinBoundary[i, j] = false;
                else if (!MazeGeometry.FillContains(new Point(_CellWidthInPix * (i) + _CellWidthInPix - 2, _CellHeightInPix * (j) + _CellHeightInPix - 2)))
                    _CellWithinBoundary[i, j] = false;

                // full-blown test 
                else
                {
                    // The tested rectangle is shrunk by 2 pixels in each dimension, so a cell
                    // whose far edge only touches the outline can still count as inside.
                    System.Windows.Media.RectangleGeometry rg = new System.Windows.Media.RectangleGeometry(new System.Windows.Rect(_CellWidthInPix * (i), _CellHeightInPix * (j),
                            _CellWidthInPix - 2, _CellHeightInPix - 2));
                    _CellWithinBoundary[i, j] = MazeGeometry.FillContains(rg);

                    // Only inside cells widen the bounding box that RenderCell uses to skip
                    // drawing.
                    if (_CellWithinBoundary[i, j].Value)
                    {
                        // reset the [esn]wmWalls. 
                        if (i < this.WesternMostWall) this.WesternMostWall = i;
                        if (i > this.EasternMostWall) this.EasternMostWall = i;
                        if (j < this.NorthernMostWall) this.NorthernMostWall = j;
                        if (j > this.SouthernMostWall) this.SouthernMostWall = j;
                    }
                }
            }

            return _CellWithinBoundary[i, j].Value;
        }


        /// <summary>
        /// A cell with no Cell object (outside the shape) returns false. Otherwise, the cell must
        /// keep all four walls or have all four sides marked as borders.
        /// </summary>
        public bool IsCellFullyBounded(int i, int j)
        {
            // Tests whether the given cell has a wall on each side,
            // or a border on all sides. 

            Cell c = _Cells[i, j];
            if (c == null) return false;

            const CompassDirection all = CompassDirection.All;

            if ((c.Walls & all) == all) return true;
            return c.IsBorder(all);

        }

        /// <summary>
        /// Creates Cell objects only for in-boundary positions. Outside positions stay null, and
        /// GetPossibleDirectionsForSolutionPath treats them as missing neighbours.
        /// </summary>
        private void SetBoundaries()
        {
            for (int i = 0; i < _Width; i++)
                for (int j = 0; j < _Height; j++)
                {
                    if (this.IsCellWithinBoundary(i, j))
                        _Cells[i, j] = new Cell(i, j);
                }
        }


        /// <summary>
        /// Does nothing before Generate or after a completed solve. The handlers are added before
        /// the search starts so that every visit and backtrack during it updates the drawn paths.
        /// </summary>
        public void Solve(bool WantAnimation)
        {
            if (!_Generated) return;
            if (_Solved) return;

            _Animate = WantAnimation;
            SetupSolutionPath();
            this.OnVisitCell += OnVisitCell_WhileSolving;
            this.OnBacktrack += OnBacktrack_WhileSolving;
            SolveFromCell(_Start.X, _Start.Y);
            // The finish cell is never left through a visit event, so this extra event appends its
            // segment and closes the green path.
            FireOnVisitCellEvent(_Cells[_Finis.X, _Finis.Y]);
            _Solved = true;
        }


        /// <summary>
        /// The first and only figure of the green solution path; segments are appended and removed
        /// here as the search moves.
        /// </summary>
        System.Windows.Media.PathSegmentCollection _SolutionPathSegments
        {
            get
            {
                return ((System.Windows.Media.PathGeometry)_SolutionPath.Data).Figures[0].Segments;
            }
        }

        /// <summary>
        /// The grey path's figures; each dead end starts a new figure here.
        /// </summary>
        System.Windows.Media.PathFigureCollection _WrongPathFigColl
        {
            get
            {
                return ((System.Windows.Media.PathGeometry)_NotSolutionPath.Data).Figures;
            }
        }

        /// <summary>
        /// Creates the green path, which starts at the centre of the start cell, and an empty grey
        /// path for abandoned branches, then adds both to the canvas.
        /// </summary>
        private void SetupSolutionPath()
        {
            int l, t;
            l = (int)(_CellWidthInPix * _Start.X);
            t = (int)(_CellHeightInPix * _Start.Y);
            System.Windows.Media.PathFigure pf = new System.Windows.Media.PathFigure();
            pf.StartPoint = new System.Windows.Point(l + UnitX / 2, t + UnitY / 2);
            pf.Segments = new System.Windows.Media.PathSegmentCollection();
            System.Windows.Media.PathFigureCollection pfc = new System.Windows.Media.PathFigureCollection();
            pfc.Add(pf);
            System.Windows.Media.PathGeometry pg = new System.Windows.Media.PathGeometry();
            pg.Figures = pfc;
            _SolutionPath = new System.Windows.Shapes.Path();
            _SolutionPath.Data = pg;
            _SolutionPath.Stroke = System.Windows.Media.Brushes.Chartreuse;
            // The stroke is a third of the cell size minus one; for example, 20-pixel cells give
            // about 5.67 pixels.
            _SolutionPath.StrokeThickness = Math.Min(UnitX / 3 - 1, UnitY / 3 - 1);

            pfc = new System.Windows.Media.PathFigureCollection();
            pg = new System.Windows.Media.PathGeometry();
            pg.Figures = pfc;
            _NotSolutionPath = new System.Windows.Shapes.Path();
            _NotSolutionPath.Data = pg;
            _NotSolutionPath.Stroke = System.Windows.Media.Brushes.LightGray;
            _NotSolutionPath.StrokeThickness = Math.Min(UnitX / 3 - 1, UnitY / 3 - 1);

            // Children added later draw on top, so grey dead-end lines cover green where they
            // overlap.
            RenderCanvas.Children.Add(_SolutionPath);
            RenderCanvas.Children.Add(_NotSolutionPath);
        }

        /// <summary>
        /// Recursive depth-first search that returns true once the finish is reached. Directions
        /// are tried in the order given by FigureDirectionsToTry. A direction is taken only if no
        /// wall blocks it and it has not been tried from this cell, and it is skipped if the target
        /// already moved back into this cell.
        /// </summary>
        public bool SolveFromCell(int x, int y)
        {
            Cell current = _Cells[x, y];
            if (x == _Finis.X && y == _Finis.Y) return true;

            // The direction arrays returns the following NSWE directions, in this boundary order:
            //                3201
            //                2 0
            //                1302
            //                0231

            CompassDirection[] dirs = FigureDirectionsToTry(x, y);

            for (int d = 0; d < dirs.Length; d++)
            {
                CompassDirection dir = dirs[d];

                // x2 stays -1 when the direction is blocked or already tried, which tells the code
                // below to skip it.
                int x2 = -1, y2 = 0;

                if (!current.WallExists(dir) && !current.PathTraversed(dir))
                {
                    // Marked before recursing, so that a later pass through this cell cannot retry
                    // the same side.
                    current.SolutionPathTried |= dir;
                    switch (dir)
                    {
                        case CompassDirection.West: // West
                            x2 = current.X - 1;
                            y2 = current.Y;
                            break;

                        case CompassDirection.South: // South
                            x2 = current.X;
                            y2 = current.Y + 1;
                            break;

                        case CompassDirection.East: // East
                            x2 = current.X + 1;
                            y2 = current.Y;
                            break;

                        case CompassDirection.North: // North
                            x2 = current.X;
                            y2 = current.Y - 1;
                            break;

                        default:
                            break;
                    }
                }
                if (x2 == -1)
                {
                    continue;
                }

                Cell target = _Cells[x2, y2];
                // If the target has already moved in this direction's opposite, the search came
                // from there, and going back would undo the path.
                if ((dir == CompassDirection.West && target.PathTraversed(CompassDirection.East)) ||
                    (dir == CompassDirection.South && target.PathTraversed(CompassDirection.North)) ||
                    (dir == CompassDirection.East && target.PathTraversed(CompassDirection.West)) ||
                    (dir == CompassDirection.North && target.PathTraversed(CompassDirection.South))
                   )
                {
                    continue;
                }

                // else: wall does not exist, and the target  has not been tried.
                FireOnVisitCellEvent(current);
                // The visit event just above appends this cell's segment before the search moves
                // on. The backtrack after a failed branch removes it again, and the next direction
                // re-adds it.
                if (SolveFromCell(x2, y2))
                    return true;

                FireOnBacktrackEvent(current);
            }

            // No direction led to the finish, so this cell is reported as abandoned to the
            // caller's level.
            FireOnBacktrackEvent(current);
            return false;
        }


        /// <summary>
        /// Orders the four directions by distance to the finish. The axis with the larger gap comes
        /// first, moving toward the finish, then the other axis toward it, then that axis away, and
        /// last the first axis away. For example, cell (2,5) with the finish at (9,6) gives East,
        /// South, North, West.
        /// </summary>
        private CompassDirection[] FigureDirectionsToTry(int x, int y)
        {
            // The direction arrays returns the following NSWE directions, in this boundary order:
            //                3201
            //                2 0
            //                1302
            //                0231
            CompassDirection[] dirs = new CompassDirection[4];
            int xdif = x - _Finis.X;
            int ydif = y - _Finis.Y;
            if (Math.Abs(xdif) > Math.Abs(ydif))
            {
                dirs[0] = (xdif > 0) ? CompassDirection.West : CompassDirection.East;
                dirs[1] = (ydif > 0) ? CompassDirection.North : CompassDirection.South;
                dirs[2] = (ydif > 0) ? CompassDirection.South : CompassDirection.North;
                dirs[3] = (xdif > 0) ? CompassDirection.East : CompassDirection.West;
            }
            else
            {
                // When the vertical gap is larger, or the two gaps are equal, vertical moves lead
                // and trail. A gap of zero counts as not greater than zero, which picks East or
                // South as the direction toward the finish.
                dirs[1] = (xdif > 0) ? CompassDirection.West : CompassDirection.East;
                dirs[0] = (ydif > 0) ? CompassDirection.North : CompassDirection.South;
                dirs[3] = (ydif > 0) ? CompassDirection.South : CompassDirection.North;
                dirs[2] = (xdif > 0) ? CompassDirection.East : CompassDirection.West;
            }
            return dirs;
        }


        /// <summary>
        /// On each backtrack, the cell's green segment is removed and redirected to the grey path.
        /// A cell with a recorded segment extends the newest grey figure. A cell without one starts
        /// a new grey figure at its centre and gets a dot if cells are large enough.
        /// </summary>
        void OnBacktrack_WhileSolving(int x, int y)
        {
            Cell c = _Cells[x, y];
            System.Windows.Media.LineSegment ls = c.PathSegment;
            if (ls != null)
            {
                _SolutionPathSegments.Remove(ls);
            }
            // The start cell has no segment of its own, so a point at its centre is made to end
            // the grey line there.
            if (x == _Start.X && y == _Start.Y)
            {
                ls = new System.Windows.Media.LineSegment();
                int l = (int)(_RenderCanvas.Width * ((double)_Start.X / (double)_Width));
                int t = (int)(_RenderCanvas.Height * ((double)_Start.Y / (double)_Height));
                ls.Point = new System.Windows.Point(l + UnitX / 2, t + UnitY / 2);
            }
            if (ls != null)
            {
                int LastIndex = _WrongPathFigColl.Count;
                // Appends to the most recently started grey figure, continuing the line back along
                // the abandoned branch.
                _WrongPathFigColl[LastIndex - 1].Segments.Add(ls);
            }
            else
            {
                // mark the current cell as having been traversed poorly.
                int l = (int)(_RenderCanvas.Width * ((double)x / (double)_Width) + UnitX / 2);
                int t = (int)(_RenderCanvas.Height * ((double)y / (double)_Height) + UnitY / 2);
                System.Windows.Media.PathFigure pf = new System.Windows.Media.PathFigure();
                pf.StartPoint = new System.Windows.Point(l, t);
                pf.Segments = new System.Windows.Media.PathSegmentCollection();
                _WrongPathFigColl.Add(pf);
                // Dots are drawn only when cells are more than 9 pixels in each dimension. Each
                // dot is 35% of the smaller side and centred in the cell; for example, 20-pixel
                // cells give a 7-pixel dot at offset 6.5.
                if (UnitY > 9 && UnitX > 9)
                {
                    System.Windows.Shapes.Ellipse e = new System.Windows.Shapes.Ellipse();
                    int d = Math.Min((int)(UnitX * 0.35), (int)(UnitY * 0.35));
                    e.Width = d;
                    e.Height = d;
                    l = (int)(_RenderCanvas.Width * ((double)x / (double)_Width));
                    t = (int)(_RenderCanvas.Height * ((double)y / (double)_Height));
                    e.SetValue(Canvas.LeftProperty, l + (UnitX - d) / 2);
                    e.SetValue(Canvas.TopProperty, t + (UnitY - d) / 2);
                    e.Stroke = System.Windows.Media.Brushes.PaleVioletRed;
                    e.Fill = System.Windows.Media.Brushes.PaleVioletRed;
                    _RenderCanvas.Children.Add(e);
                }

            }
        }

        /// <summary>
        /// Appends a line to this cell's centre onto the green path and remembers the segment, so a
        /// later backtrack can find and remove it.
        /// </summary>
        void OnVisitCell_WhileSolving(int x, int y)
        {
            // The green figure already starts at the start cell's centre, so no segment is added
            // for it.
            if (x == _Start.X && y == _Start.Y) return;

            // append this this to the solution path segments
            Cell c = _Cells[x, y];
            // Cell centre in pixels; for example, x=3 on a 400-pixel canvas with 20 columns gives
            // 60+10=70.
            int l = (int)(_RenderCanvas.Width * ((double)x / (double)_Width) + UnitX / 2);
            int t = (int)(_RenderCanvas.Height * ((double)y / (double)_Height) + UnitY / 2);

            System.Windows.Media.LineSegment ls = new System.Windows.Media.LineSegment();

            ls.Point = new System.Windows.Point(l, t);
            _SolutionPathSegments.Add(ls);
            c.PathSegment = ls;
        }

        /// <summary>
        /// Randomized depth-first carving. A cell keeps walking into random unvisited neighbours,
        /// knocking down the wall on both sides, until it is stuck; it then resumes from the most
        /// recent cell pushed with spare options. It ends by placing the start and finish markers
        /// and allowing Solve.
        /// </summary>
        public void Generate(bool WantAnimation)
        {
            // Cells must exist before visits, and the shape must be visible before drawing starts.
            this.SetBoundaries();
            _MazeShape.MakeVisible();

            _Animate = WantAnimation;

            Stack<Cell> cstack = new Stack<Cell>(_Width * _Height);

            // Draws random positions until one falls inside the shape; this is the first cell
            // carved from.
            do
            {
                int x = _rnd.Next(_Width);
                int y = _rnd.Next(_Height);
                if (this.IsCellWithinBoundary(x, y)) cstack.Push(_Cells[x, y]);
            } while (cstack.Count == 0);

            while (cstack.Count > 0)
            {
                Cell current = cstack.Pop();

                while (true)
                {
                    // The visit draws the cell through RenderCell, which sets its border bits; the
                    // direction check below relies on those bits already being present.
                    this.FireOnVisitCellEvent(current);
                    if (!current.VisitedDuringGeneration)
                    {
                        current.VisitedDuringGeneration = true;
                    }

                    CompassDirection possibles = this.GetPossibleDirectionsForSolutionPath(current);

                    int n = CountDirections(possibles);

                    if (n == 0)
                    {
                        break;
                    }

                    CompassDirection dir = CompassDirection.None;
                    // With a single option, the cell is not pushed back, because once that
                    // neighbour is visited the cell has nothing left to offer.
                    if (n == 1)
                    {
                        dir = possibles;
                    }
                    else
                    {
                        cstack.Push(current);
                        // With two or more options, the cell is pushed back first so it can be
                        // revisited later. For example, if possibles is South|North, then n=2, and
                        // which=1 picks North from the East, South, West, North order.
                        int which = _rnd.Next(n);
                        // of course this only works for the four directions of the rectangle
                        dir = DirectionsEnum.Where(d => ((possibles & d) == d)).ElementAt(which);
                    }

                    // knock down the wall 
                    current.RemoveWall(dir);
                    // draw the wall knockdown at the old cell
                    this.FireOnVisitCellEvent(current);

                    // Moves into the neighbour and clears its facing wall, so both cells agree
                    // that the passage is open.
                    switch (dir)
                    {
                        case CompassDirection.North:
                            current = _Cells[current.X, current.Y - 1];
                            current.RemoveWall(CompassDirection.South);
                            break;

                        case CompassDirection.East:
                            current = _Cells[current.X + 1, current.Y];
                            current.RemoveWall(CompassDirection.West);
                            break;

                        case CompassDirection.South:
                            current = _Cells[current.X, current.Y + 1];
                            current.RemoveWall(CompassDirection.North);
                            break;

                        case CompassDirection.West:
                            current = _Cells[current.X - 1, current.Y];
                            current.RemoveWall(CompassDirection.East);
                            break;
                        default:
                            break;
                    }
                    // draw the wall knockdown at the new cell too 
                    this.FireOnVisitCellEvent(current);
                }
            }
            // Endpoints are chosen only after carving finishes, and _Solved is reset so a new
            // solve is allowed.
            EmitEndpoints();
            _Generated = true;
            _Solved = false;
        }


        /// <summary>
        /// Lazily computed cell width in pixels, cached after the first read.
        /// </summary>
        double UnitX
        {
            get
            {
                if (_UnitX == -1)
                {
                    _UnitX = _RenderCanvas.Width / _Width;
                }
                return _UnitX;
            }
        }

        double UnitY
        {
            get
            {
                if (_UnitY == -1)
                {
                    _UnitY = _RenderCanvas.Height / _Height;
                }
                return _UnitY;
            }
        }

        /// <summary>
        /// Asks the shape to choose start and finish, then draws a green square on the start and a
        /// red one on the finish. No markers are drawn when there is no canvas or when cells are 4
        /// pixels or smaller.
        /// </summary>
        void EmitEndpoints()
        {
            _MazeShape.SetEndpoints(ref _Start, ref _Finis);
            if (_RenderCanvas == null)
            {
                return;
            } if (UnitX <= 4) return;
            if (UnitY <= 4) return;
            System.Windows.Shapes.Rectangle r_start = new System.Windows.Shapes.Rectangle();
            System.Windows.Shapes.Rectangle r_finis = new System.Windows.Shapes.Rectangle();
            // Cells of 10 pixels or more get markers at 80% of their size; smaller cells are
            // filled completely. The start size is truncated to a whole number, but the finish
            // size is not.
            r_start.Width = (UnitX >= 10) ? (int)(UnitX * 0.8) : UnitX;
            r_start.Height = (UnitY >= 10) ? (int)(UnitY * 0.8) : UnitY;
            r_start.Stroke = System.Windows.Media.Brushes.LawnGreen;
            r_start.Fill = System.Windows.Media.Brushes.LawnGreen;
            r_finis.Width = (UnitX >= 10) ? UnitX * 0.8 : UnitX;
            r_finis.Height = (UnitY >= 10) ? UnitY * 0.8 : UnitY;
            r_finis.Stroke = System.Windows.Media.Brushes.Red;
            r_finis.Fill = System.Windows.Media.Brushes.Red;
            // A margin of one tenth centres the 80% marker; for example, 20-pixel cells give a
            // 16-pixel marker offset by 2.
            int cellMarginX = UnitX >= 10 ? (int)(UnitX / 10) : 0;
            int cellMarginY = UnitY >= 10 ? (int)(UnitY / 10) : 0;

            int l = (int)(_RenderCanvas.Width * ((double)_Start.X / (double)_Width));
            int t = (int)(_RenderCanvas.Height * ((double)_Start.Y / (double)_Height));
            r_start.SetValue(Canvas.LeftProperty, (double)l + (double)cellMarginX);
            r_start.SetValue(Canvas.TopProperty, (double)t + (double)cellMarginY);

            l = (int)(_RenderCanvas.Width * ((double)_Finis.X / (double)_Width));
            t = (int)(_RenderCanvas.Height * ((double)_Finis.Y / (double)_Height));
            r_finis.SetValue(Canvas.LeftProperty, (double)l + (double)cellMarginX);
            r_finis.SetValue(Canvas.TopProperty, (double)t + (double)cellMarginY);

            _RenderCanvas.Children.Add(r_start);
            _RenderCanvas.Children.Add(r_finis);
        }

        /// <summary>
        /// Synchronously runs an empty delegate at Background priority. The dispatcher first
        /// processes pending higher-priority work, including rendering, so the canvas repaints
        /// during long loops.
        /// </summary>
        protected static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
        }


        /// <summary>
        /// Raises the visit event, counts it, and, when animating, lets the UI repaint. Nothing is
        /// counted when there are no subscribers.
        /// </summary>
        protected void FireOnVisitCellEvent(Cell c)
        {
            if (this.OnVisitCell != null)
            {
                this.OnVisitCell(c.X, c.Y);
                EventCount++;
                if (_Animate)
                {
                    // Grids of 400 cells or fewer repaint after every event. Larger ones repaint
                    // once every width*height/200 events; for example, 40x30 gives every 6th
                    // event.
                    bool do_it = (_Width * _Height > 400) ? (EventCount % (_Width * _Height / 200)) == 0 : true;
                    if (do_it)
                        DoEvents();
                }
            }
        }

        /// <summary>
        /// Same counting and repaint throttling as the visit event, but for backtracks.
        /// </summary>
        protected void FireOnBacktrackEvent(Cell c)
        {
            if (this.OnBacktrack != null)
            {
                this.OnBacktrack(c.X, c.Y);
                EventCount++;
                if (_Animate)
                {
                    bool do_it = (_Width * _Height > 400) ? (EventCount % (_Width * _Height / 200)) == 0 : true;
                    if (do_it)
                        DoEvents();
                }
            }
        }


        /// <summary>
        /// Starts from the cell's remaining walls and clears each direction whose neighbour is off
        /// the grid, missing, already visited, or behind a border bit. For example, a fresh corner
        /// cell at (0,0) can only return East and/or South.
        /// </summary>
        CompassDirection GetPossibleDirectionsForSolutionPath(Cell c)
        {
            // A direction is possible only if its wall still stands, the adjacent cell exists
            // and has not already been visited, and the wall is not a border.
            CompassDirection d = c.Walls;

            if ((d & CompassDirection.North) != 0)
            {
                // The null check excludes positions outside the shape, because SetBoundaries
                // leaves them without a Cell.
                if (c.Y == 0 || _Cells[c.X, c.Y - 1] == null || _Cells[c.X, c.Y - 1].VisitedDuringGeneration)
                    d &= ~CompassDirection.North;
                else if (c.IsBorder(CompassDirection.North))
                    d &= ~CompassDirection.North;
            }

            if ((d & CompassDirection.West) != 0)
            {
                if (c.X == 0 || _Cells[c.X - 1, c.Y] == null || _Cells[c.X - 1, c.Y].VisitedDuringGeneration)
                    d &= ~CompassDirection.West;
                else if (c.IsBorder(CompassDirection.West))
                    d &= ~CompassDirection.West;
            }

            if ((d & CompassDirection.East) != 0)
            {
                if (c.X == _Width - 1 || _Cells[c.X + 1, c.Y] == null || _Cells[c.X + 1, c.Y].VisitedDuringGeneration)
                    d &= ~CompassDirection.East;
                else if (c.IsBorder(CompassDirection.East))
                    d &= ~CompassDirection.East;
            }

            if ((d & CompassDirection.South) != 0)
            {
                if (c.Y == _Height - 1 || _Cells[c.X, c.Y + 1] == null || _Cells[c.X, c.Y + 1].VisitedDuringGeneration)
                    d &= ~CompassDirection.South;
                else if (c.IsBorder(CompassDirection.South))
                    d &= ~CompassDirection.South;
            }

            return d;
        }


        /// <summary>
        /// Selects rectangle or shaped behaviour throughout; for rectangles the boundary table is
        /// never consulted.
        /// </summary>
        public MazeShapeEnum _Flavor;
        private Canvas _RenderCanvas;
        /// <summary>
        /// Supplies the outline geometry, visibility and endpoint choice; it is created in the
        /// constructor after the pixel sizes are known.
        /// </summary>
        protected AbstractMazeShape _MazeShape;
    }
}
