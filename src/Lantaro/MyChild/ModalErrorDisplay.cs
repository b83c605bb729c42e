/*
 * Shows or hides an error code line in a modal. Null or empty text hides both the header and the
 * text; otherwise both are shown. Any message containing UnknownHostException is replaced by a
 * short readable line before it is displayed.
 */
using System;
using TMPro;
using UnityEngine;

namespace Lantaro.MyChild
{
    public class ModalErrorDisplay : PRIBEVAN.ManagedBehaviour
    {
        [SerializeField] private GameObject _errorCodeHeaderGameobject;
        [SerializeField] private TextMeshProUGUI _errorCodeText;

        public void SetErrorCodeText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                HideErrorCode();
                return;
            }

            // Matched anywhere in the text, so a longer exception message containing this name is
            // replaced as a whole.
            if (text.Contains("UnknownHostException"))
            {
                text = "Cannot resolve destination host.";
            }

            ShowErrorCode();
            _errorCodeText.text = text;
        }

        private void HideErrorCode()
        {
            _errorCodeHeaderGameobject.SetActive(false);
            _errorCodeText.gameObject.SetActive(false);
        }

        private void ShowErrorCode()
        {
            _errorCodeHeaderGameobject.SetActive(true);
            _errorCodeText.gameObject.SetActive(true);
        }
    }
}
