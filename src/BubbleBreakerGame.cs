/*
 * Holds a Bubble Breaker board as a Width by Height grid of colour indices and applies moves to
 * it, with -1 marking an emptied cell. SelectCell and RemoveBubblesFrom both flood-fill from a
 * cell through GetMaxConnected, which writes the group into the shared _masks grid.
 * RemoveBubblesFrom then reads those marks to blank the group, lets the rest of each column fall,
 * adds count * (count - 1) to the score, and checks whether any group of two remains. Before a
 * move changes the board, a snapshot goes to GameHistory so Back can restore it. InitBubbles must
 * run after construction, because the new array starts all zeros.
 */
using System;
using System.Collections.Generic;

namespace BubbleBreaker
{
    /// <summary>
    /// A mutable cell coordinate: x is the column and y the row, with y growing downward, as
    /// TryNavigate's Down case increments it.
    /// </summary>
    public class CellPosition
    {
        public int x;
        public int y;
        public CellPosition()
        {
        }
    }

    public class BubbleBreakerGame
    {
        /// <summary>
        /// Stored in a cell whose bubble is gone; every check in this class treats any negative
        /// value as empty.
        /// </summary>
        private const int s_bubbleRemoved = -1;
        private const int s_colRemoved = -2;
        /// <summary>
        /// Indexed [column, row]; each entry is a colour index from 0 to _bubbleTypeCount - 1, or
        /// s_bubbleRemoved.
        /// </summary>
        private short[,] _bubbles;
        /// <summary>
        /// Per-cell marks left by the last flood fill; ResetMaskBits rewrites them, and the page
        /// reads them to know which cells are highlighted.
        /// </summary>
        private CellState[,] _masks;
        private int _bubbleLeft;
        private int _bubbleTypeCount;
        private int _randSeed;
        private GameHistory _history;

        public BubbleBreakerGame(int width, int height)
        {
            Width = width;
            Height = height;
            _bubbleLeft = width * height;
            _bubbles = new short[width, height];
            _bubbleTypeCount = 5;
            // Tick-count seed, which the second constructor replaces; Seed reports whichever value
            // InitBubbles will use.
            _randSeed = Environment.TickCount;
            TotalScore = 0;
            SelectedScore = 0;
            SelectedPosition = new CellPosition();
            _masks = new CellState[width, height];
            IsCompleted = false;
            _history = new GameHistory();
        }

        public BubbleBreakerGame(int width, int height, int colorCount, int seed)
            :this (width, height)
        {
            _randSeed = seed;
            _bubbleTypeCount = colorCount;
        }

        public void InitBubbles()
        {
            // A fresh Random on the stored seed makes the same seed, size and colour count give
            // the same board every time.
            Random rand = new Random(_randSeed);
            for (int i = 0; i < Width; i++)
            {
                for (int j = 0; j < Height; j++)
                {
                    _bubbles[i, j] = (short)rand.Next(_bubbleTypeCount);
                }
            }
        }

        public void SelectCell(int x, int y)
        {
            // A tap outside the board or on an empty cell clears any highlight and selection.
            if (x >= Width || x < 0 ||
                y >= Height || y < 0 ||
                _bubbles[x, y] < 0)
            {
                ResetMaskBits();
                ResetSelectedPosition();
                return;
            }
            SelectedPosition.x = x;
            SelectedPosition.y = y;
            // GetMaxConnected leaves the group marked in _masks. A lone bubble counts 1 and scores
            // 1 * 0 = 0, so SelectedScore 0 means nothing here can be removed.
            SelectedScore = GetScoreFromConnectedCount(GetMaxConnected(x, y));
        }

        /// <summary>
        /// x and y must lie inside the board, because GetMaxConnected indexes _bubbles with them
        /// directly.
        /// </summary>
        public bool RemoveBubblesFrom(int x, int y)
        {
            int iBubblesRemoved = GetMaxConnected(x, y);
            bool bOk = iBubblesRemoved > 1;
            if (bOk)
            {
                // The snapshot is taken before any change, so it holds the board and score from
                // before this move.
                _history.Save(this);
                _bubbleLeft -= iBubblesRemoved;
                TotalScore += GetScoreFromConnectedCount(iBubblesRemoved);
                // Depends on the marks GetMaxConnected just set, so it must run before
                // MonitorGameComplete overwrites them.
                MarkRemovedBubbles();
                CompactBubbles();
                SelectedScore = 0;
                MonitorGameComplete();
            }
            // Clears the marks left by the flood fills, so no cell stays highlighted after the
            // move.
            ResetMaskBits();
            ResetSelectedPosition();
            return bOk;
        }

        public void Back()
        {
            // _history.Back steps to the snapshot saved before the latest move; with no saved move
            // it returns false and nothing changes.
            if (_history.Back())
            {
                for (int i = 0; i < Width; i++)
                {
                    for (int j = 0; j < Height; j++)
                    {
                        // Copied element by element, so _bubbles stays the same array instance
                        // that Bubbles returns.
                        _bubbles[i, j] = _history.FootPrint.Bubbles[i, j];
                    }
                }
                ResetMaskBits();
                TotalScore = _history.FootPrint.TotalScore;
                // The undone move broke a group, so the restored board has a move left.
                IsCompleted = false;
                ResetSelectedPosition();
            }
        }

        /// <summary>
        /// Returns the live array, not a copy; GamePage reads it and GameFootPrint clones it.
        /// </summary>
        public short[,] Bubbles
        {
            get { return _bubbles; }
        }

        public CellState[,] Masks
        {
            get { return _masks; }
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public CellPosition SelectedPosition { get; private set; }

        public int SelectedScore { get; private set; }

        public int TotalScore { get; private set; }

        public bool IsCompleted { get; private set; }

        public bool CanBack
        {
            get { return _history.CanBack; }
        }

        public int BubbleTypeCount
        {
            get { return _bubbleTypeCount; }
        }

        public int Seed
        {
            get { return _randSeed; }
        }
        /// <summary>
        /// Breadth-first flood fill that returns the size of the same-coloured group holding (x,
        /// y), or 0 for an empty cell. Each cell is marked when first met: matching cells become
        /// Connected before they are queued, and the others become Scaned. TryNavigate returns only
        /// cells still marked None, so each cell is checked once. Example: a red cell whose one red
        /// neighbour has no other red neighbours gives 2.
        /// </summary>
        private int GetMaxConnected(int x, int y)
        {
            if (_bubbles[x, y] < 0)
            {
                return 0;
            }
            int ret = 1;
            short nType = _bubbles[x, y];
            ResetMaskBits();
            _masks[x, y] = CellState.Selected;

            CellPosition cell = new CellPosition();
            CellPosition nextCell = null;
            cell.x = x;
            cell.y = y;
            Queue<CellPosition> cellQueue = new Queue<CellPosition>();
            cellQueue.Enqueue(cell);

            while (cellQueue.Count > 0)
            {
                cell = cellQueue.Dequeue();
                // The loop casts 0 to 3 to Direction; TryNavigate yields null at the edges and for
                // cells already marked.
                for (int i = 0; i < 4; i++)
                {
                    nextCell = TryNavigate(cell.x, cell.y, (Direction)i);
                    if (nextCell != null)
                    {
                        if (_bubbles[nextCell.x, nextCell.y] == nType)
                        {
                            ++ret;
                            cellQueue.Enqueue(nextCell);
                            _masks[nextCell.x, nextCell.y] = CellState.Connected;
                        }
                        else
                        {
                            _masks[nextCell.x, nextCell.y] = CellState.Scaned;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Empty cells are marked Removed rather than None, so the flood fill never steps into
        /// them.
        /// </summary>
        private void ResetMaskBits()
        {
            for (int i = 0; i < Width; i++)
            {
                for (int j = 0; j < Height; j++)
                {
                    if (_bubbles[i, j] < 0)
                    {
                        _masks[i, j] = CellState.Removed;
                    }
                    else
                    {
                        _masks[i, j] = CellState.None;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the neighbour one step in the given direction, or null when the step leaves the
        /// board or the neighbour already has a mark. A direction outside the four cases leaves x
        /// and y unchanged, and that cell is already marked, so the result is null again.
        /// </summary>
        private CellPosition TryNavigate(int x, int y, Direction direct)
        {
            bool bRet = true;
            CellPosition cell = null;
            switch (direct)
            {
                case Direction.Left:
                    if (x > 0)
                    {
                        --x;
                    }
                    else
                    {
                        bRet = false;
                    }
                    break;
                case Direction.Down:
                    if (y < Height - 1)
                    {
                        ++y;
                    }
                    else
                    {
                        bRet = false;
                    }
                    break;
                case Direction.Right:
                    if (x < Width - 1)
                    {
                        ++x;
                    }
                    else
                    {
                        bRet = false;
                    }
                    break;
                case Direction.Up:
                    if (y > 0)
                    {
                        --y;
                    }
                    else
                    {
                        bRet = false;
                    }
                    break;
            }
            if (bRet && _masks[x, y] == CellState.None)
            {
                cell = new CellPosition();
                cell.x = x;
                cell.y = y;
            }
            return cell;
        }

        /// <summary>
        /// The score grows quadratically with group size: 2 bubbles give 2, 3 give 6 and 5 give 20.
        /// </summary>
        private int GetScoreFromConnectedCount(int count)
        {
            return count * (count - 1);
        }

        private void CompactBubbles()
        {
            CompactBubblesToBottom();
        }

        /// <summary>
        /// The game counts as complete when no bubble has a same-coloured neighbour, and an empty
        /// board qualifies. Each GetMaxConnected call rewrites _masks, and RemoveBubblesFrom resets
        /// them afterwards.
        /// </summary>
        private void MonitorGameComplete()
        {
            bool bCompleted = true;
            for (int j = 0; j < Height; j++)
            {
                for (int i = 0; i < Width; i++)
                {
                    if (_bubbles[i, j] >= 0 && GetMaxConnected(i, j) > 1)
                    {
                        bCompleted = false;
                        break;
                    }
                }
            }
            IsCompleted = bCompleted;
        }

        /// <summary>
        /// Walks each column from the bottom row (Height - 1) upward, copying each bubble down to
        /// the lowest free row iMarked, then fills the rows above with s_bubbleRemoved. Example
        /// with Height 4, where rows 0 to 3 hold A, empty, B, empty: B moves to row 3 and A to row
        /// 2, and rows 1 and 0 become empty. Columns never shift sideways, so an emptied column
        /// stays empty.
        /// </summary>
        private void CompactBubblesToBottom()
        {
            int iMarked = 0;
            for (int i = 0; i < Width; i++)
            {
                iMarked = Height - 1;
                for (int j = Height - 1; j >= 0; j--)
                {
                    if (_bubbles[i, j] >= 0)
                    {
                        if (iMarked > j)
                        {
                            _bubbles[i, iMarked] = _bubbles[i, j];
                        }
                        --iMarked;
                    }
                }
                for (int j = iMarked; j >= 0; j--)
                {
                    _bubbles[i, j] = s_bubbleRemoved;
                }
            }
        }

        private void MarkRemovedBubbles()
        {
            for (int i = 0; i < Width; i++)
            {
                for (int j = 0; j < Height; j++)
                {
                    if (_masks[i, j] == CellState.Selected || _masks[i, j] == CellState.Connected)
                    {
                        _bubbles[i, j] = s_bubbleRemoved;
                    }
                }
            }
        }

        private void ResetSelectedPosition()
        {
            SelectedScore = 0;
            // -1, -1 means nothing is selected.
            SelectedPosition.x = -1;
            SelectedPosition.y = -1;
        }
    }
}
