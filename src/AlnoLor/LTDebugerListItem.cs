/*
 * Each row of a debug hierarchy list shows either a scene, found by name, or one Transform,
 * indented by its depth. InitData stores what the row refers to, and UpdateView then draws it:
 * indent, name, active dot, fold arrow and selection highlight. InitData must run first, because
 * UpdateView reads those stored references. SetSelect and SetExpand each redraw only their own
 * part. A click is passed to the manager found in Awake, and GetChildList supplies the scene's
 * root objects or the Transform's children for rows at the next level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using AlnoLor;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace AlnoLor
{
    /// <summary>
    /// 调试列表项
    /// </summary>
    public class LTDebugerListItem : MonoBehaviour, ILTListItem, IPointerClickHandler
    {
        private static readonly Color COLOR_ACTIVE = Color.green; // Active颜色
        private static readonly Color COLOR_DISACTIVE = Color.red; // Disactive颜色
        private static readonly Color COLOR_SELECTED = new Color(0, 0.75f, 1, 0.5f); // Select颜色
        private static readonly Color COLOR_DISSELECTED = new Color(1, 1, 1, 0); // DisSelect颜色
        /// <summary>
        /// The fold arrow points one way when expanded and is turned 90 degrees about Z when
        /// folded.
        /// </summary>
        private static readonly Quaternion ROTATION_EXPAND = Quaternion.Euler(0, 0, 0); // Expand旋转
        private static readonly Quaternion ROTATION_FOLED = Quaternion.Euler(0, 0, 90); // Fold旋转
        /// <summary>
        /// Indent in UI units per level: a row at level 3 is shifted 30 to the right.
        /// </summary>
        private static readonly int SPACE_DISTANCE = 10; // 每层差异

        private bool mIsSelected; // 是否选中
        private bool mIsExpand; // 是否展开

        private bool mIsSence; // 是否是场景
        private Scene mReferScene; // 关联场景
        private String mShowName; // 显示名称
        /// <summary>
        /// Scene rows are always level 0, while Transform rows take the level given by the caller.
        /// </summary>
        private int mLevelIndex; // Level的级别【0开始】
        private Transform mReferTrans; // 关联Transform
        private GameObject mReferGameObject; // 关联GameObject

        public Text m_TextName;
        public Image m_ImageActive;
        public Transform m_TransFold;
        public Image m_ImageSelect;
        public LTDebugerManager m_Manager;
        public RectTransform m_RTHeader;

        [HideInInspector]
        public ILTListItem m_Parent;
        [HideInInspector]
        public ILTListItem[] m_ChildArray;

        /// <summary>
        /// Falls back to searching the parents for a manager, and throws if there is none, because
        /// OnPointerClick needs it.
        /// </summary>
        private void Awake()
        {
            if (m_Manager == null)
            {
                m_Manager = this.GetComponentInParent<LTDebugerManager>();
            }
            if (m_Manager == null)
            {
                throw new Exception("Manager初始化异常");
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData(String sceneName, Boolean isExpand)
        {
            // Only the scene is kept; the Transform references are cleared, so every later branch
            // on mIsSence uses mReferScene alone.
            this.mReferScene = SceneManager.GetSceneByName(sceneName);
            this.mReferTrans = null;
            this.mReferGameObject = null;
            this.mIsSelected = false;
            this.mIsExpand = isExpand;
            this.mIsSence = true;
            this.mShowName = sceneName;
            this.mLevelIndex = 0;
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData(Transform pDataObject, Int32 level, Boolean isExpand)
        {
            // A null would break later, since UpdateView and GetChildList read this Transform
            // directly.
            if (pDataObject == null)
            {
                throw new Exception("pDataObject is null");
            }
            this.mReferTrans = pDataObject.transform;
            this.mReferGameObject = pDataObject.gameObject;
            this.mIsSelected = false;
            this.mIsExpand = isExpand;
            this.mIsSence = false;
            this.mShowName = pDataObject.name;
            this.mLevelIndex = level;
        }

        /// <summary>
        /// 更新显示
        /// </summary>
        public void UpdateView()
        {
            // 设置偏移量
            this.m_RTHeader.anchoredPosition3D = new Vector3(SPACE_DISTANCE * this.mLevelIndex, 0, 0);

            // 设置名字显示
            this.gameObject.name = this.mShowName;
            this.m_TextName.text = this.mShowName;

            // These read the stored state, so they give a correct view only after InitData.
            this.UpdateActiveShow();
            this.UpdateFoldeShow();
            this.UpdateSelectShow();
        }

        /// <summary>
        /// 更新Active状态
        /// </summary>
        private void UpdateActiveShow()
        {
            if (this.mIsSence)
            {
                // Scene rows have no active flag to show, so the dot is hidden.
                this.m_ImageActive.gameObject.SetActive(false);
            }
            else
            {
                this.m_ImageActive.gameObject.SetActive(true);
                // activeSelf is the object's own flag only, so a child of an inactive parent still
                // shows green if its own flag is on.
                this.m_ImageActive.color = this.mReferGameObject.activeSelf ? COLOR_ACTIVE : COLOR_DISACTIVE;
            }
        }

        /// <summary>
        /// 更新折叠状态
        /// </summary>
        private void UpdateFoldeShow()
        {
            Int32 childCount = 0;
            if (this.mIsSence)
            {
                // For a scene, its root objects count as its children.
                childCount = this.mReferScene.GetRootGameObjects().Length;
            }
            else
            {
                childCount = this.mReferTrans.childCount;
            }
            // Rows with no children hide the arrow, whatever mIsExpand says.
            if (childCount > 0)
            {
                this.m_TransFold.gameObject.SetActive(true);
                this.m_TransFold.rotation = mIsExpand ? ROTATION_EXPAND : ROTATION_FOLED;
            }
            else
            {
                this.m_TransFold.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 更新选中显示
        /// </summary>
        private void UpdateSelectShow()
        {
            this.m_ImageSelect.color = this.mIsSelected ? COLOR_SELECTED : COLOR_DISSELECTED;
        }

        /// <summary>
        /// 设置选中
        /// </summary>
        public void SetSelect(Boolean isSelect)
        {
            // Redraws only the highlight, without touching the indent, name or arrow.
            this.mIsSelected = isSelect;
            this.UpdateSelectShow();
        }

        /// <summary>
        /// 设置展开
        /// </summary>
        public void SetExpand(Boolean isExpand)
        {
            // Also recounts the children, so the arrow appears or hides if the hierarchy has
            // changed.
            this.mIsExpand = isExpand;
            this.UpdateFoldeShow();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The row does not change its own highlight here; it hands itself to the manager.
            this.m_Manager.SelectItemFromInside(this);
        }

        public List<Transform> GetChildList()
        {
            if (this.mIsSence)
            {
                List<Transform> transList = new List<Transform>();
                GameObject[] rootList = this.mReferScene.GetRootGameObjects();
                for (int i = 0; i < rootList.Length; i++)
                {
                    GameObject temp = rootList[i];
                    // Null entries are skipped, so the list can be shorter than the root count.
                    if (temp != null)
                    {
                        transList.Add(temp.transform);
                    }
                }
                return transList;
            }
            else
            {
                List<Transform> transList = new List<Transform>();
                for (int i = 0; i < this.mReferTrans.childCount; i++)
                {
                    Transform child = this.mReferTrans.GetChild(i);
                    // Same null filter as for scene roots; children are returned in sibling order.
                    if (child != null)
                    {
                        transList.Add(child);
                    }
                }
                return transList;
            }
        }

        public Int32 GetLevelIndex()
        {
            return mLevelIndex;
        }
    }
}
