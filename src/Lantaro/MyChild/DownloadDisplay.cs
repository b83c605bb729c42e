/*
 * Shows download progress as a slider and a current/total file count such as 2/4. The service
 * pushes updates through UpdateSlider and UpdateSliderNumbers, while FetchData pulls the current
 * values when the display needs to catch up. CancelDownload forwards a cancel to the active bundle
 * download.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lantaro.MyChild
{
    public class DownloadDisplay : PRIBEVAN.ManagedBehaviour
    {
        public Slider slider;
        public TextMeshProUGUI numSliders;

        public void FetchData()
        {

            UpdateSlider(Singleton<AssetBundleService>.Instance.CurrentDownloadProgress);
            UpdateSliderNumbers(Singleton<AssetBundleService>.Instance.DownloadFilesCurrent, Singleton<AssetBundleService>.Instance.DownloadFilesMax);
        }

        public void UpdateSlider(float sliderValue)
        {
            slider.value = sliderValue;
        }

        public void UpdateSliderNumbers(int current, int max)
        {
            numSliders.text = string.Format("{0}/{1}", current, max);
        }

        public void CancelDownload()
        {
            Singleton<AssetBundleService>.Instance.CancelActiveBundleDownload();
        }


    }
}
