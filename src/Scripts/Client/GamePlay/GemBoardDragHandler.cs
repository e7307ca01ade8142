using System;
using Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Gems;
using Tech.Input;
using UnityEngine;

namespace Scripts.Client.GamePlay
{
    /// <summary>
    /// Turns the player's drags on the gem board into gem swaps. A touch picks the gem under it;
    /// once the finger has moved past the drag threshold, that gem swaps with its neighbour in the
    /// direction of the drag. A swap that makes something burst (a group, or a swapped super gem)
    /// is the player's move: GemsSwapped is raised, and no new drag starts until the board is made
    /// interactive again (GemBoard.Interactive). Any other swap is undone. The turn's controller
    /// answers GemsSwapped by bursting the board (GemBoard.BurstGem).
    /// </summary>
    public class GemBoardDragHandler : MonoBehaviour
    {
        /// <summary>
        /// Set once the player's move has been made; GemBoard clears it when it is made
        /// interactive again.
        /// </summary>
        [HideInInspector]
        public bool Disabled;

        /// <summary>
        /// Raised with the two swapped gems when a swap has landed and something will burst.
        /// </summary>
        public event Action<Gem, Gem> GemsSwapped;

        private GemBoard _board;
        private IInput _input;
        private Gem _draggedGem;
        private Vector3 _dragStartPoint;
        private bool _swapping;

        /// <summary>
        /// True when a touch now would start a new drag.
        /// </summary>
        public bool AllowNewDrag
        {
            get { return enabled && !Disabled && !_swapping && _draggedGem == null; }
        }

        void Start()
        {
            _board = GetComponent<GemBoard>();
            _input = GetComponent<IInput>();
            if (_input == null)
            {
                _input = gameObject.AddComponent<InputUnityEditor>();
            }
        }

        /// <summary>
        /// Drops the gem being dragged, if any, and stops taking drags. A swap already under way
        /// still lands (and is undone if nothing bursts).
        /// </summary>
        public void Stop()
        {
            EndDrag();
            enabled = false;
        }

        void Update()
        {
            if (Disabled || _swapping)
            {
                return;
            }

            if (_draggedGem == null)
            {
                if (_input.IsTouchStart())
                {
                    BeginDrag();
                }
                return;
            }

            if (!_input.IsTouching())
            {
                EndDrag();
                return;
            }

            ContinueDrag();
        }

        private void BeginDrag()
        {
            Vector3 point;
            if (!TryGetBoardPoint(out point))
            {
                return;
            }

            int column = Mathf.FloorToInt((point.x + _board.Width / 2) / _board.ColumnWidth);
            int row = Mathf.FloorToInt((point.z + _board.Height / 2) / _board.RowHeight);
            Gem gem = _board[column, row];
            if (gem == null || gem.BeingAffected || gem.Bursting)
            {
                return;
            }

            _board.HideGemBoardHintAnimation();
            _draggedGem = gem;
            _dragStartPoint = point;
            gem.SetDragged(true);
        }

        private void ContinueDrag()
        {
            Vector3 point;
            if (!TryGetBoardPoint(out point))
            {
                return;
            }

            Vector3 drag = point - _dragStartPoint;
            bool horizontal = Mathf.Abs(drag.x) > GemBoardSettings.Instance.DragGemHorizontalThreshold * _board.ColumnWidth;
            bool vertical = Mathf.Abs(drag.z) > GemBoardSettings.Instance.DragGemVerticalThreshold * _board.RowHeight;
            if (!horizontal && !vertical)
            {
                return;
            }

            // When both thresholds are passed, the axis the finger went farther along (in cells)
            // decides the direction.
            GemLocation from = _draggedGem.LogicLocation;
            GemLocation to;
            if (horizontal && (!vertical || Mathf.Abs(drag.x) / _board.ColumnWidth >= Mathf.Abs(drag.z) / _board.RowHeight))
            {
                to = new GemLocation(from.X + (drag.x > 0 ? 1 : -1), from.Y);
            }
            else
            {
                to = new GemLocation(from.X, from.Y + (drag.z > 0 ? 1 : -1));
            }

            Gem draggedGem = _draggedGem;
            EndDrag();

            Gem otherGem = _board[to.X, to.Y];
            if (otherGem == null || otherGem == draggedGem || otherGem.BeingAffected || otherGem.Bursting)
            {
                return;
            }

            _swapping = true;
            MarkSwapped(draggedGem, otherGem);
            MarkSwapped(otherGem, draggedGem);
            _board.SwapGem(draggedGem, otherGem, GemBoardSettings.Instance.GemMoveSpeed, OnSwapFinished, "SwapGem");
        }

        private static void MarkSwapped(Gem gem, Gem swappedWith)
        {
            var superGem = gem as SuperGem;
            if (superGem != null)
            {
                superGem.Swapped = true;
                superGem.SwappedWith = swappedWith;
            }
        }

        private void OnSwapFinished(Gem gem1, Gem gem2)
        {
            if (GemBoardAnalyzer.Analyze(_board) != null)
            {
                _swapping = false;
                Disabled = true;
                if (GemsSwapped != null)
                {
                    GemsSwapped(gem1, gem2);
                }
                return;
            }

            // Nothing bursts: the gems go back to their places (SwapGem toggles PlayerMoved back
            // too), and then the player may drag again.
            _board.SwapGem(gem1, gem2, GemBoardSettings.Instance.GemMoveSpeed, (g1, g2) => _swapping = false, "SwapGemBack");
        }

        private void EndDrag()
        {
            if (_draggedGem == null)
            {
                return;
            }
            _draggedGem.SetDragged(false);
            _draggedGem = null;
        }

        /// <summary>
        /// Where the touch ray meets the board's plane (x/z at the board's height), relative to
        /// the board's position, as GemBoard lays out its cells.
        /// </summary>
        private bool TryGetBoardPoint(out Vector3 point)
        {
            point = Vector3.zero;
            Camera camera = GamePlayContext.Instance != null ? GamePlayContext.Instance.GamePlayMainCamera : null;
            if (camera == null)
            {
                return false;
            }

            Ray ray = camera.ScreenPointToRay(_input.TouchPosition);
            if (Mathf.Abs(ray.direction.y) < 1e-6f)
            {
                return false;
            }

            float distance = (transform.position.y - ray.origin.y) / ray.direction.y;
            if (distance < 0)
            {
                return false;
            }

            point = ray.origin + ray.direction * distance - transform.position;
            return true;
        }
    }
}
