/*
 * Runs the reasoning screen by mirroring the clues and inventory entries from
 * ReasoningManager.Instance into two pooled slot lists. From there the player selects entries,
 * investigates one, combines several, or matches a clue with an item at the lock bar's height.
 * OnEnable subscribes RefreshUI to the manager's events and OnDisable removes it, so the panel
 * follows changes only while active. Each frame CheckMatchState shows the match button when both
 * lists hold data at the lock bar. All outcomes go to one shared result panel holding at most one
 * spawned visual.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Data;
using Game.UI.Layout;
using Game.UI.Effects;

namespace Game.UI.Reasoning
{
    public class ReasoningPanelUI : MonoBehaviour
    {
        [Header("References")]
        public Transform clueListRoot;
        public Transform inventoryListRoot;
        [Tooltip("预制体名称应为 Clue")]
        public GameObject clueSlotPrefab;
        [Tooltip("预制体名称应为 Inventory")]
        public GameObject inventorySlotPrefab;
        public Button closePanelButton;
        
        [Header("Effects")]
        public CascadeAnimation clueCascade;
        public CascadeAnimation inventoryCascade;

        [Header("Action Area")]
        public Button actionButton;
        public Text actionButtonText; // Optional, if button has child text
        
        [Header("Lock Bar Area")]
        public DraggableLockBar lockBar; // Expose LockBar
        public GameObject matchButtonRoot;
        public Button matchButton;
        public Text matchButtonText; // Optional, if button has child text

        [Header("Result Area")]
        public GameObject resultPanel; // The dedicated result view panel
        public Text resultText;
        public Button resultCloseButton; // Button to close the result overlay

        /// <summary>
        /// Pooled slots: after each refresh, instance i shows entry i of the data list handed to
        /// UpdateSlotList.
        /// </summary>
        private List<ReasoningSlotUI> clueSlotInstances = new List<ReasoningSlotUI>();
        private List<ReasoningSlotUI> inventorySlotInstances = new List<ReasoningSlotUI>();
        
        private VerticalListLayout clueListLayout;
        private VerticalListLayout inventoryListLayout;

        // Current Match Candidates
        private object currentMatchClue;
        /// <summary>
        /// Together with currentMatchClue, this holds the clue and item found at the lock bar in
        /// the latest frame, or null for both. They are typed as object because entries may be
        /// ClueDataSO or InventoryDataSO. OnMatchButtonClicked combines whatever they hold at click
        /// time.
        /// </summary>
        private object currentMatchItem;
        
        // Result View Content
        private GameObject currentResultContent;

        void Awake()
        {
            // Missing result references are looked up inside resultPanel, starting with the panel
            // object itself. Passing true also searches inactive children, which matters while the
            // panel is switched off.
            if (resultText == null && resultPanel != null)
            {
                resultText = resultPanel.GetComponentInChildren<Text>(true);
                if (resultText != null) Debug.Log("ReasoningPanelUI: Automatically found Result Text component.");
            }
            
            // Auto-find Result Close Button
            if (resultCloseButton == null && resultPanel != null)
            {
                // Search for a button component inside the result panel
                resultCloseButton = resultPanel.GetComponentInChildren<Button>(true);
                if (resultCloseButton == null) 
                {
                    // Fallback to the result panel's own button if it has one and available
                    resultCloseButton = resultPanel.GetComponent<Button>();
                }

                if (resultCloseButton != null) Debug.Log("ReasoningPanelUI: Found Result Close Button.");
            }
            
            if (resultCloseButton != null)
            {
                // Removing first keeps at most one runtime CloseResult registration on this
                // button.
                resultCloseButton.onClick.RemoveListener(CloseResult);
                resultCloseButton.onClick.AddListener(CloseResult);
            }

            if (clueListRoot != null) 
                clueListLayout = clueListRoot.GetComponent<VerticalListLayout>();
            
            if (inventoryListRoot != null) 
                inventoryListLayout = inventoryListRoot.GetComponent<VerticalListLayout>();

            // Awake runs once per component, so these two listeners are registered once, even
            // though the panel may be shown and hidden many times.
            if (actionButton != null) actionButton.onClick.AddListener(OnActionButtonClicked);
            if (matchButton != null) matchButton.onClick.AddListener(OnMatchButtonClicked);
        }

        void OnEnable()
        {
            // Ensure UI is interactive when shown
            var cg = GetComponent<CanvasGroup>();
            // A CanvasGroup left at zero alpha or with raycasts off would otherwise keep the
            // reopened panel invisible or unclickable.
            if (cg != null)
            {
                cg.alpha = 1;
                cg.blocksRaycasts = true;
                cg.interactable = true;
            }
            
            // Ensure UI is on top of other menus/UIs (Hierarchy order)
            transform.SetAsLastSibling();

            // If the manager does not exist at enable time, nothing is subscribed and the lists
            // stay as they were until the next enable. The immediate RefreshUI picks up changes
            // made while the panel was hidden.
            if (ReasoningManager.Instance != null)
            {
                ReasoningManager.Instance.OnStateUpdated += RefreshUI;
                ReasoningManager.Instance.OnPuzzleSolved += OnPuzzleSolved;
                ReasoningManager.Instance.OnPuzzleStarted += RefreshUI;
                RefreshUI();
            }
        }

        void OnDisable()
        {
            if (ReasoningManager.Instance != null)
            {
                // Removal uses the same method groups, which compare equal as delegates, so each
                // handler added in OnEnable comes off again. Removing one that was never added
                // does nothing.
                ReasoningManager.Instance.OnStateUpdated -= RefreshUI;
                ReasoningManager.Instance.OnPuzzleSolved -= OnPuzzleSolved;
                ReasoningManager.Instance.OnPuzzleStarted -= RefreshUI;
            }
        }

        /// <summary>
        /// Order matters here. Slots are created or reused first, then the layouts are rebuilt so
        /// positions include any new slots, then the cascades play over the final layout. Last, the
        /// action button follows the current selection count.
        /// </summary>
        public void RefreshUI()
        {
            if (ReasoningManager.Instance == null) return;

            var clues = ReasoningManager.Instance.GetAvailableNodes();
            var items = ReasoningManager.Instance.GetAvailableInventory();
            var activeSlots = ReasoningManager.Instance.GetActiveSlots();
            
            // One active-slot list is checked against both lists, so clues and items share a
            // single selection.
            UpdateSlotList(clues, clueSlotInstances, clueListRoot, activeSlots, clueSlotPrefab, "Clue");
            UpdateSlotList(items, inventorySlotInstances, inventoryListRoot, activeSlots, inventorySlotPrefab, "Inventory");

            // Layout forced update
            if (clueListLayout != null) clueListLayout.RebuildLayout();
            if (inventoryListLayout != null) inventoryListLayout.RebuildLayout();

            // Trigger Cascade
            if (clueCascade != null) clueCascade.PlayAnimation();
            if (inventoryCascade != null) inventoryCascade.PlayAnimation();

            // Update Action Button
            UpdateActionButton(activeSlots.Count);
        }

        void Update()
        {
            // Check for Lock Bar coincidence
            CheckMatchState();
        }

        /// <summary>
        /// Each frame, reads the lock bar height and asks both list layouts which entry lies
        /// there; only when both indices are valid for the current data is a match offered.
        /// </summary>
        private void CheckMatchState()
        {
            if (clueListLayout == null || inventoryListLayout == null) return;
            if (ReasoningManager.Instance == null) return;

            // Without a lock bar, height 0 is checked.
            float lockY = lockBar != null ? lockBar.GetCurrentY() : 0f;
            int cIndex = clueListLayout.GetItemIndexAtPosition(lockY);
            int iIndex = inventoryListLayout.GetItemIndexAtPosition(lockY);

            var clues = ReasoningManager.Instance.GetAvailableNodes();
            var items = ReasoningManager.Instance.GetAvailableInventory();
            
            if (clues == null || items == null) return; // Safety

            bool isAtPosition = false;
            // Both row indices must fall inside their data lists. A negative index, or one at or
            // past Count, means nothing lies there. Example: with 3 clues, cIndex 3 clears both
            // candidates and hides the match button.
            if (cIndex >= 0 && cIndex < clues.Count && iIndex >= 0 && iIndex < items.Count)
            {
                isAtPosition = true;
                currentMatchClue = clues[cIndex];
                currentMatchItem = items[iIndex];
            }
            else
            {
                currentMatchClue = null;
                currentMatchItem = null;
            }

            // Runs every frame, so the match button follows the lock bar and the scrolled lists
            // without needing any event.
            UpdateMatchButtonVisibility(isAtPosition);
        }

        /// <summary>
        /// Shows data in the result panel. A ClueDataSO or InventoryDataSO supplies a description
        /// and a visual prefab; any other value supplies neither. A non-empty overrideText replaces
        /// the description. Without a resultPanel nothing happens.
        /// </summary>
        private void ShowResult(object data, string overrideText = null)
        {
            if (resultPanel != null)
            {
                resultPanel.SetActive(true);
                
                string descToShow = "";
                GameObject visualPrefab = null;

                if (data is ClueDataSO c)
                {
                    descToShow = c.description;
                    visualPrefab = c.cluePrefab;
                }
                else if (data is InventoryDataSO i)
                {
                    descToShow = i.description;
                    visualPrefab = i.prefab;
                }

                if (resultText != null) 
                {
                    // Use override text if given, otherwise the description
                    resultText.text = !string.IsNullOrEmpty(overrideText) ? overrideText : descToShow;
                }

                // Cleanup old content first
                if (currentResultContent != null)
                {
                    // Only one spawned visual lives under the result panel at a time. The previous
                    // one is destroyed before a new one is created, even when the new data has no
                    // prefab.
                    Destroy(currentResultContent);
                    currentResultContent = null;
                }

                if (visualPrefab != null)
                {
                    // Create new content
                    currentResultContent = Instantiate(visualPrefab, resultPanel.transform);
                    // The instance is parented to the panel, and its local position, scale and
                    // rotation are reset so it sits at the panel's origin regardless of how the
                    // prefab was saved.
                    currentResultContent.transform.localPosition = Vector3.zero;
                    currentResultContent.transform.localScale = Vector3.one;
                    currentResultContent.transform.localRotation = Quaternion.identity;
                    
                    RectTransform rt = currentResultContent.GetComponent<RectTransform>();
                    if (rt != null)
                    {
                        rt.anchoredPosition = Vector2.zero;
                    }
                    
                    // Activated in case the prefab asset was saved inactive.
                    currentResultContent.SetActive(true);
                }
            }
        }

        private void UpdateMatchButtonVisibility(bool isReady)
        {
            if (matchButtonRoot != null)
            {
                matchButtonRoot.SetActive(isReady);
            }
        }

        /// <summary>
        /// Combines the candidates captured by the latest CheckMatchState; if either is null the
        /// click does nothing. A non-null TryCombine result is shown with the success text.
        /// Otherwise the result panel shows only the fixed failure text, with any previous visual
        /// removed.
        /// </summary>
        private void OnMatchButtonClicked()
        {
            // Attempt Combine (Match)
            if (currentMatchClue != null && currentMatchItem != null)
            {
                var result = ReasoningManager.Instance.TryCombine(currentMatchClue, currentMatchItem);
                 
                if (result != null)
                {
                    // Success
                     ShowResult(result, "匹配成功！");
                }
                else
                {
                    // No recipe / Fail
                    Debug.Log("匹配失败");
                    // Show Fail Result
                    if (resultPanel != null) 
                    {
                        resultPanel.SetActive(true);
                
                        // Cleanup old content since we are just showing text
                        if (currentResultContent != null)
                        {
                            Destroy(currentResultContent);
                            currentResultContent = null;
                        }

                        if (resultText != null) resultText.text = "不成功：证据之间没有任何关系。";
                    }
                }
            }
        }

        /// <summary>
        /// Makes the pool size match the data count, then binds each slot. Example: 5 slots and 3
        /// entries destroys the last 2, and 1 slot and 3 entries instantiates 2 under root. If the
        /// prefab is missing or lacks ReasoningSlotUI, creation stops and the remaining entries get
        /// no slot, because binding only runs over the instances that exist.
        /// </summary>
        private void UpdateSlotList(System.Collections.IEnumerable dataList, List<ReasoningSlotUI> currentInstances, Transform root, List<object> activeSlots, GameObject prefab, string namePrefix)
        {
            if (root == null) 
            {
                 Debug.LogError($"[ReasoningPanelUI] Root transform for {namePrefix} is NULL!");
                 return;
            }

            List<object> itemDataList = new List<object>();
            // The enumerable is copied once so it can be counted and indexed below.
            foreach (var item in dataList) itemDataList.Add(item);

            // Pooling Logic
            while (currentInstances.Count > itemDataList.Count)
            {
                var toRemove = currentInstances[currentInstances.Count - 1];
                currentInstances.RemoveAt(currentInstances.Count - 1);
                // The slot leaves the pool list at once, while Unity destroys the object itself at
                // the end of the frame.
                Destroy(toRemove.gameObject);
            }
            
            while (currentInstances.Count < itemDataList.Count)
            {
                if (prefab == null)
                {
                     Debug.LogError($"[ReasoningPanelUI] Prefab for {namePrefix} is NULL! Cannot create slot.");
                     break;
                }

                var go = Instantiate(prefab, root);
                go.transform.localScale = Vector3.one; // Reset scale to fix squashing issues
                
                // Ensure it is flat (Z=0)
                var rt = go.GetComponent<RectTransform>();
                if (rt != null)
                {
                    Vector3 pos = rt.localPosition;
                    pos.z = 0;
                    rt.localPosition = pos;
                }
                
                var slot = go.GetComponent<ReasoningSlotUI>();
                if (slot == null)
                {
                     Debug.LogError($"[ReasoningPanelUI] Created object {go.name} does NOT have ReasoningSlotUI component!");
                     Destroy(go);
                     break;
                }
                else
                {
                    currentInstances.Add(slot);
                }
            }

            for (int i = 0; i < currentInstances.Count; i++)
            {
                var data = itemDataList[i];
                // A null entry is never shown as selected.
                bool isSelected = data != null && activeSlots.Contains(data);
                
                // Setup clears the highlight, so UpdateState must come after it to restore the
                // selection.
                currentInstances[i].Setup(data, OnSlotClicked);
                currentInstances[i].UpdateState(isSelected);
                
                // Robust naming for debugging
                string dataName = "Empty";
                if (data is ClueDataSO c) dataName = c.clueName;
                else if (data is InventoryDataSO inv) dataName = inv.itemName;
                
                // Names read Prefix_clueName or Prefix_itemName. A non-null entry of another type
                // gets Prefix_Empty, and a null entry also gets its index appended.
                currentInstances[i].name = data != null ? $"{namePrefix}_{dataName}" : $"{namePrefix}_Empty_{i}";

                // Ensure visibility
                currentInstances[i].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// With exactly one selected entry, the button is shown and enabled whether or not that
        /// entry can be investigated; OnActionButtonClicked checks that on click. Zero or several
        /// selections hide it.
        /// </summary>
        private void UpdateActionButton(int selectionCount)
        {
            if (actionButton == null) return;

            // Check if single selection is Investigatable
            if (selectionCount == 1)
            {
                var item = ReasoningManager.Instance.GetActiveSlots()[0];
                bool canInv = false;
                if (item is ClueDataSO c) canInv = c.canInvestigate;
                else if (item is InventoryDataSO i) canInv = i.canInvestigate;

                // Always Show if 1 item (Green "Investigate")
                actionButton.gameObject.SetActive(true);
                actionButton.interactable = true;
                if (actionButtonText) actionButtonText.text = "调查";
            }
            else
            {
                // Multi or Zero selection
                actionButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The first click on an entry hands it to the manager's selection. A click on an entry
        /// already selected opens its investigation instead.
        /// </summary>
        private void OnSlotClicked(object data)
        {
            if (ReasoningManager.Instance == null) return;

            if (data == null) return; // Extra safety

            if (ReasoningManager.Instance.GetActiveSlots().Contains(data))
            {
                // Clicking an already selected entry investigates it
                 ShowInvestigation(data);
            }
            else
            {
                // Adding new one
                ReasoningManager.Instance.AddNodeToSlot(data);
            }
        }

        /// <summary>
        /// A single selected entry is investigated if its canInvestigate flag is set; otherwise the
        /// result panel shows a fixed no-more-information text. Two or more entries are checked as
        /// a combination, and with none the click does nothing.
        /// </summary>
        private void OnActionButtonClicked()
        {
            if (ReasoningManager.Instance == null) return;
            
            var slots = ReasoningManager.Instance.GetActiveSlots();

            // Single Item -> Investigate
            if (slots.Count == 1)
            {
                var item = slots[0];
                // Check if it has investigate capability
                bool canInv = false;
                if (item is ClueDataSO c) canInv = c.canInvestigate;
                else if (item is InventoryDataSO i) canInv = i.canInvestigate;

                if (canInv)
                {
                    ShowInvestigation(item);
                }
                else
                {
                    // Feedback: Item cannot be investigated
                    Debug.Log("此物品/线索无法调查");
                    if (resultPanel != null)
                    {
                        resultPanel.SetActive(true);
                        // Cleanup old content
                        if (currentResultContent != null)
                        {
                            Destroy(currentResultContent);
                            currentResultContent = null;
                        }
                        if (resultText != null) resultText.text = "没有更多信息了。";
                    }
                }
            }
            // Multi Items -> Combine
            else if (slots.Count >= 2)
            {
                // CheckCombination takes no arguments, so it works on the manager's own active
                // slots.
                var result = ReasoningManager.Instance.CheckCombination();
                
                if (result != null)
                {
                    // Success: Show Result
                    ShowResult(result, "合并成功！获得了新线索。");
                }
                else
                {
                    // Fail Feedback
                    if (resultPanel != null) 
                    {
                        resultPanel.SetActive(true);

                        // Cleanup old content
                        if (currentResultContent != null)
                        {
                            Destroy(currentResultContent);
                            currentResultContent = null;
                        }

                        if (resultText != null) resultText.text = "这些线索之间没有联系。";
                    }
                }
            }
        }

        /// <summary>
        /// A non-null TryInvestigate result is shown with its own description. Otherwise the
        /// investigated entry itself is shown.
        /// </summary>
        private void ShowInvestigation(object item)
        {
            var result = ReasoningManager.Instance.TryInvestigate(item);
             
             // Handle Visuals
            if (result != null)
            {
                ShowResult(result);
            }
            else
            {
                // Fallback: Show original item content/visuals
                ShowResult(item);
            }
        }
        
        /// <summary>
        /// Only opens the result panel; its text and visual stay whatever the last result left
        /// there.
        /// </summary>
        private void OnPuzzleSolved()
        {
            if (resultPanel != null)
            {
                resultPanel.SetActive(true);
            }
        }

        /// <summary>
        /// Wired to resultCloseButton in Awake. When the result panel is open, it closes the panel
        /// and destroys its visual; otherwise the same call closes the whole reasoning panel.
        /// </summary>
        public void CloseResult()
        {
            if (resultPanel != null && resultPanel.activeSelf)
            {
                resultPanel.SetActive(false);
                if (currentResultContent != null)
                {
                    Destroy(currentResultContent);
                    currentResultContent = null;
                }
            }
            else
            {
                // If Result Panel is already closed, this button might be the main close
                CloseMainPanel();
            }
        }

        public void CloseMainPanel()
        {
            Debug.Log("ReasoningPanelUI: CloseMainPanel called via Button.");
            // Deactivating runs OnDisable, which detaches the manager event handlers.
            gameObject.SetActive(false);
        }
    }
}
