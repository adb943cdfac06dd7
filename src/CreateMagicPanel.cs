using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.General
{
    /// <summary>
    /// Magic workshop with three tabs, in this order in subpanels and tabButtons: create magic,
    /// send gifts, receive gifts. The create tab lists every recipe and starts, or speeds up, the
    /// one magic creation that may run at a time.
    /// </summary>
    public class CreateMagicPanel : MonoBehaviour
    {
        private const int CREATE_SUBPANEL = 0;
        private const int RECEIVE_SUBPANEL = 2;

        public List<GameObject> subpanels;
        public List<Button> tabButtons;
        public Transform entriesContainer;
        public GameObject entryPrefab;

        private int openSubpanel = CREATE_SUBPANEL;

        void Awake()
        {
            for (int i = 0; i < tabButtons.Count; i++)
            {
                int index = i;
                tabButtons[i].onClick.AddListener(() => ShowSubpanel(index));
            }
        }

        void OnEnable()
        {
            ShowSubpanel(openSubpanel);
        }

        /// <summary>
        /// Opens on the create tab when some magic is being made or can be made, otherwise on
        /// receiving gifts, which bring the ingredients.
        /// </summary>
        public void SetOpenSubpanel()
        {
            bool creating = AManager<ActivityManager>.Instance.GetActivityDataByType(ActivityType.MAGIC_PRODUCTION) != null;
            openSubpanel = creating || AManager<MagicCreationManager>.Instance.IsCanCreateSomeMagic() ? CREATE_SUBPANEL : RECEIVE_SUBPANEL;
        }

        private void ShowSubpanel(int index)
        {
            for (int i = 0; i < subpanels.Count; i++)
            {
                subpanels[i].SetActive(i == index);
            }

            // Rows are rebuilt on every show, because hiding them stopped their timers.
            if (index == CREATE_SUBPANEL)
            {
                BuildEntries();
            }
        }

        /// <summary>
        /// The new rows are the last children, since cleared rows may stay until the end of the
        /// frame.
        /// </summary>
        private void BuildEntries()
        {
            List<MagicProdEntry> recipes = AManager<MagicCreationManager>.Instance.magicCreationData;
            entriesContainer.ClearViewList();
            if (recipes == null)
                return;

            entriesContainer.CreateViewList<MagicProdEntryView, MagicProdEntry>(entryPrefab, recipes);
            int first = entriesContainer.childCount - recipes.Count;
            for (int i = 0; i < recipes.Count; i++)
            {
                MagicProdEntryView view = entriesContainer.GetChild(first + i).GetComponent<MagicProdEntryView>();
                view.creationFinish += OnCreationFinish;
                ShowEntryState(view);
                view.SetNumber(i + 1);
            }
        }

        private void ShowEntryState(MagicProdEntryView view)
        {
            string magicId = view.UniqueMagicId();
            ActivityData activity = AManager<ActivityManager>.Instance.GetActivityData(magicId);
            if (activity == null)
            {
                view.SwitchToCreate(() => OnCreateClick(view));
                return;
            }

            view.SwitchToCreating(activity.RemainingTime,
                AManager<ActivityManager>.Instance.GetGemsForAcceleration(view.magicProdEntry),
                () => AManager<MagicCreationManager>.Instance.AccelarateCreation(magicId));
        }

        /// <summary>
        /// Only one creation runs at a time. Missing ingredients can be bought with diamonds, and
        /// the creation then starts.
        /// </summary>
        private void OnCreateClick(MagicProdEntryView view)
        {
            if (AManager<ActivityManager>.Instance.GetActivityDataByType(ActivityType.MAGIC_PRODUCTION) != null)
            {
                AManager<UIManager>.Instance.OpenCantCreateMagicPopup();
                return;
            }

            List<Resource> cost = view.Cost();
            if (!AManager<ResourceManager>.Instance.PayRes(cost))
            {
                AManager<UIManager>.Instance.ShowMissingResourcesForMagicCreation(cost, () => StartCreation(view));
                return;
            }

            StartCreation(view);
        }

        private void StartCreation(MagicProdEntryView view)
        {
            AManager<ActivityManager>.Instance.StartCreateMagic(view.UniqueMagicId());
            ShowEntryState(view);
        }

        /// <summary>
        /// MagicCreationManager has added the reward; the row shows it and offers creation again.
        /// </summary>
        private void OnCreationFinish(MagicProdEntryView view)
        {
            view.ShowRewardEffect(view.magicProdEntry.reward);
            ShowEntryState(view);
        }
    }
}
