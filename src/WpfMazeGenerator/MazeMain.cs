namespace WpfMazeGenerator
{
	/// <summary>
	/// Status message to UI when a cell is visited during generating and/or solving the maze.
	/// </summary>
	/// <param name="x">X coordinate of a valid solution step</param>
	/// <param name="y">Y coordinate of a valid solution step</param>
	public delegate void CellVisitedEventHandler(int x,int y);
}
