/*
 * Sets the two serialized buttons active or inactive to match GBNHZinit's youtube and crosspromo
 * flags each time UpdateButtonsState runs. Awake publishes the instance as Instance, so Instance
 * is null until an Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EVLATO
{
    /// <summary>
    /// Shows the youtube and crosspromo buttons only while GBNHZinit allows them.
    /// </summary>
    public class GBNHZshow : MonoBehaviour
    {
        static public GBNHZshow Instance { get; private set; }

        [SerializeField]
        private Button youtubeButton = null;
        [SerializeField]
        private Button crosspromoButton = null;

        void Awake()
        {
            Instance = this;
        }

        public void UpdateButtonsState()
        {
            youtubeButton.gameObject.SetActive(GBNHZinit.IsYoutubeEnabled());
            crosspromoButton.gameObject.SetActive(GBNHZinit.IsCrosspromoEnabled());
        }
    }
}
