/*
 * Keeps an undo list of board snapshots for BubbleBreakerGame. The game calls Save before each
 * move, so entry n holds the board and score from before move n + 1. Back steps _curStep down, and
 * FootPrint then returns the snapshot to restore.
 */
using System.Collections.Generic;

namespace BubbleBreaker
{
    class GameFootPrint
    {
        public GameFootPrint(BubbleBreakerGame game)
        {
            // Clone gives the snapshot its own array, so later moves leave it unchanged.
            Bubbles = (short[,])game.Bubbles.Clone();
            TotalScore = game.TotalScore;
        }
        public short[,] Bubbles { get; private set; }
        public int TotalScore { get; private set; }
    }

    class GameHistory
    {
        private List<GameFootPrint> _footprints;
        private int _curStep;
        private int _totalStep;

        public GameHistory()
        {
            _footprints = new List<GameFootPrint>();
        }

        public void Save(BubbleBreakerGame game)
        {
            // After undos, the entries past _curStep belong to undone moves and are dropped first.
            // Example: three moves and one undo leave _curStep at 2, so entry 2 is removed and the
            // new snapshot replaces it.
            if (_curStep < _totalStep)
            {
                _footprints.RemoveRange(_curStep, _totalStep - _curStep);
                _totalStep = _curStep;
            }
            _footprints.Add(new GameFootPrint(game));
            ++_totalStep;
            _curStep = _totalStep;
        }

        public bool Back()
        {
            bool ret = false;
            if (_curStep > 0)
            {
                --_curStep;
                ret = true;
            }
            return ret;
        }

        public bool Forward()
        {
            bool ret = false;
            if (_curStep < _totalStep)
            {
                ++_curStep;
            }
            return ret;
        }

        public GameFootPrint FootPrint
        {
            // Read this only after Back has returned true; right after Save, _curStep equals the
            // list count and points past the end.
            get { return _footprints[_curStep]; }
        }

        public bool CanBack
        {
            get { return _curStep > 0; }
        }

        public bool CanForward
        {
            get { return _curStep < _totalStep; }
        }
    }
}
