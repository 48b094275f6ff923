/*
 * Drives a three-ring rune puzzle on a UI canvas. Each frame it measures the angle of every
 * middle-ring node around a shared centre and looks for an inner node and an outer node within
 * angleTolerance of it. Start builds two line objects per middle node once, and each Update reuses
 * them: it hides all lines, then shows and colours only those whose middle node lines up on both
 * sides. When three or more middle nodes line up and share one runeID with both partners, the
 * puzzle is marked solved, the lines are redrawn once in solvedColor and Update stops touching
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Game.Puzzles.Babel
{
    /// <summary>
    /// 通天塔谜题管理器
    /// 逻辑仅支持 2D (Canvas 内的 Rect 匹配)
    /// </summary>
    public class BabelPuzzleManager : MonoBehaviour
    {
        [Header("Rings")]
        public RotatableRing innerRing;
        public RotatableRing middleRing;
        public RotatableRing outerRing;

        [Header("Nodes Configuration")]
        // 三个圆环上的节点列表，在Inspector中手动链接
        public List<RuneNode> innerNodes;
        public List<RuneNode> middleNodes;
        public List<RuneNode> outerNodes;

        [Header("Line Settings")]
        public GameObject linePrefab; // 线条预制体
        public Transform lineContainer; // 线条父容器
        
        [Header("Game State")]
        public bool isSolved = false;
        
        [Header("Center Configuration")]
        [Tooltip("相对 UI Canvas 的圆心坐标")]
        public Vector2 centerPosition = new Vector2(750, 440); // 父物体的局部坐标
        [Tooltip("是否使用 Transform 自身位置作为圆心 (勾选则忽略上方坐标)")]
        public bool useTransformAsCenter = false;
        
        /// <summary>
        /// Degrees either side of the middle node; a gap must be strictly below it, so with 10 a
        /// gap of exactly 10 degrees is not aligned.
        /// </summary>
        public float angleTolerance = 10f; // 判定对齐的角度容差

        [Header("Line Colors")]
        public Color defaultColor = Color.gray;
        public Color matchColor = Color.white; // 对齐且匹配
        public Color solvedColor = new Color(1f, 0.84f, 0f); // 谜题解决 (金色)

        // 缓存每条线对应的连接节点引用，防止每帧重建UI
        private Dictionary<RuneNode, UILineConnector> linesToInner = new Dictionary<RuneNode, UILineConnector>();
        /// <summary>
        /// Both maps are keyed by middle node, filled in InitializeLines and indexed directly in
        /// CheckAlignmentAndDrawLines, so middleNodes must hold the same nodes at Start as in later
        /// frames or those lookups throw.
        /// </summary>
        private Dictionary<RuneNode, UILineConnector> linesToOuter = new Dictionary<RuneNode, UILineConnector>();

        /// <summary>
        /// 获取圆心在世界坐标系中的位置
        /// </summary>
        private Vector3 GetCenterWorldPosition()
        {
            // 如果勾选了使用自身位置，直接返回自身世界坐标
            if (useTransformAsCenter)
            {
                return transform.position;
            }

            // 否则将父物体局部坐标转换为世界坐标
            if (transform.parent != null)
            {
                // TransformPoint 自动处理缩放、旋转
                Vector3 localPos = new Vector3(centerPosition.x, centerPosition.y, 0);
                return transform.parent.TransformPoint(localPos); 
            }
            
            return transform.position;
        }

        void Start()
        {
            InitializeLines();
        }

        void Update()
        {
            // Once solved, the lines were drawn once more in solvedColor and no longer change.
            if (isSolved) return;
            
            CheckAlignmentAndDrawLines();
        }

        void InitializeLines()
        {
            // 清理旧线条
            foreach (Transform child in lineContainer)
            {
                // Destroy only takes effect at the end of the frame, so old lines stay in the
                // container until then, next to the new ones.
                Destroy(child.gameObject);
            }
            linesToInner.Clear();
            linesToOuter.Clear();

            // 为中间环的每个节点创建两条线：一条指向内环，一条指向外环
            foreach (var midNode in middleNodes)
            {
                // Create Line to Inner
                GameObject lineObjIn = Instantiate(linePrefab, lineContainer);
                var connIn = lineObjIn.GetComponent<UILineConnector>();
                connIn.SetVisible(false);
                linesToInner[midNode] = connIn;

                // Create Line to Outer
                GameObject lineObjOut = Instantiate(linePrefab, lineContainer);
                var connOut = lineObjOut.GetComponent<UILineConnector>();
                connOut.SetVisible(false);
                linesToOuter[midNode] = connOut;
            }
        }

        void CheckAlignmentAndDrawLines()
        {
            // Counts, for this pass only, the middle nodes that line up on both sides and share
            // their runeID with both partners; three such nodes plus one aligned but mismatched
            // node give 3 and solve the puzzle.
            int matchCount = 0;
            Vector3 centerWorld = GetCenterWorldPosition();

            foreach (var midNode in middleNodes)
            {
                // Both of this node's lines are hidden again before the alignment test, so a node
                // that drifted out of line since the last frame loses its lines.
                var lineToInner = linesToInner[midNode];
                var lineToOuter = linesToOuter[midNode];
                
                // Reset visibility first
                lineToInner.SetVisible(false);
                lineToOuter.SetVisible(false);

                // 查找对齐的节点
                RuneNode alignedInner = FindAlignedNode(midNode, innerNodes, centerWorld);
                // Inner and outer partners are each found against the middle node, not against
                // each other.
                RuneNode alignedOuter = FindAlignedNode(midNode, outerNodes, centerWorld);

                // 只有当 中间节点 同时与 内环 和 外环 都对齐时才连线
                if (alignedInner != null && alignedOuter != null)
                {
                    // Line 1: Inner -> Middle
                    lineToInner.Setup(alignedInner.transform, midNode.transform, false);
                    
                    // Line 2: Middle -> Outer
                    lineToOuter.Setup(midNode.transform, alignedOuter.transform, false);
                    
                    lineToInner.SetVisible(true);
                    lineToOuter.SetVisible(true);

                    // 检查语义匹配
                    bool innerMatch = alignedInner.runeID == midNode.runeID;
                    bool outerMatch = midNode.runeID == alignedOuter.runeID;
                    bool isFullMatch = innerMatch && outerMatch;

                    // 决定颜色
                    Color color = defaultColor;
                    // The solved branch is only reached on the extra pass from OnPuzzleSolved,
                    // where isSolved is already true; matchCount stays 0 in that pass, so the
                    // solve check below does not fire again.
                    if (isSolved && isFullMatch)
                    {
                        color = solvedColor;
                    }
                    else if (isFullMatch) // 视觉反馈：匹配但未解开谜题
                    {
                        color = matchColor;
                        matchCount++;
                    }
                    else
                    {
                        color = defaultColor;
                    }

                    lineToInner.SetColor(color);
                    lineToOuter.SetColor(color);
                }
            }

            // 检查谜题是否解决
            // 规则：中间节点与其上下环对齐，并且语义匹配
            // 当至少三个中间节点都满足时，谜题解决
            if (matchCount >= 3 && !isSolved)
            {
                OnPuzzleSolved();
            }
        }

        /// <summary>
        /// 寻找与源节点对齐的目标节点
        /// </summary>
        RuneNode FindAlignedNode(RuneNode source, List<RuneNode> targets, Vector3 center)
        {
            // Returns the first target in list order that is within tolerance, not the closest
            // one. Mathf.DeltaAngle gives the shortest gap, so 358 and 3 differ by 5, not 355.
            float sourceAngle = source.GetWorldAngle(center);
            
            foreach (var target in targets)
            {
                float targetAngle = target.GetWorldAngle(center);
                
                // 计算角度差 (处理环绕问题)
                float diff = Mathf.Abs(Mathf.DeltaAngle(sourceAngle, targetAngle));
                
                if (diff < angleTolerance)
                {
                    return target;
                }
            }
            
            return null;
        }

        void OnPuzzleSolved()
        {
            // Set before the redraw so that pass picks solvedColor and skips the solve check;
            // after this, Update returns early and the lines keep these colours.
            isSolved = true;
            Debug.Log("Babel Puzzle Solved!");
            CheckAlignmentAndDrawLines();
        }
    }
}
