/*
 * Two enums: cell states, where the zero default is Removed, and four directions.
 */
namespace BubbleBreaker
{
    public enum CellState
    {
        Removed = 0,
        None = 1,
        Selected = 2,
        Connected = 3,
        Scaned = 4
    }

    enum Direction
    {
        Left = 0,
        Down = 1,
        Right = 2,
        Up = 3
    }
}
