using System;

// Misc stuff covering various shapes.

namespace WpfMazeGenerator
{
	public struct CellCoordinates
	{
		public int X;
		public int Y;
	}

   /// <summary>
   /// Directions are single bits so they can be combined, e.g. North | East = 0x5.
   /// </summary>
   [Flags]
	public enum CompassDirection
	{
		None = 0,
		North = 0x1,
		South = 0x2,
		East = 0x4,
		West = 0x8,
		/// <summary>
		/// All sets all four direction bits, 0x1 + 0x2 + 0x4 + 0x8 = 0xF.
		/// </summary>
		All = 0xF, // North | South | East | West
	}

	// Maze shapes for the user. As only some of these are implemented, verify that one is implemented before trying to use.
	public enum MazeShapeEnum
	{
        /// <summary>
        /// None means no shape is chosen and is the boundary cache's empty marker.
        /// </summary>
        None,
        Rectangle,
        Circle,
        Cross,
        Smile,
        Crescent,
        Fish,
        Shark,
        Butterfly,
        XmasTree,
        JackOLantern,
        Heart,
        Shamrock,
        Peace,
        Snowman,
        GingerbreadMan,
        D,
        S,
        J,
        A,
        Q,
        B,
        Car,
        Pickup,
        DumpTruck,
        Pennsylvania,
        Washington,
        UsaMap,
	}
}
