/*
 * Keeps a case-insensitive registry of tag coroutines and uses it to process dialogue nodes.
 * Callers first iterate CheckValidTags on a node's tag list, which stores in _hasValidTags whether
 * the first space-separated tag is registered. HasValidTags returns that stored answer, and Run
 * looks up the same first tag and waits on its handler. ExtractNextNodeInfo and ExtractRawContent
 * separately split a node's text into its "[[...]]" link target and the remaining content.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static PRIBEVAN.Dialogue;
using UnityEngine;

namespace PRIBEVAN
{
    public class DialogueCoroutineSettings
    {
        /// <summary>
        /// Created on the first AddCoroutine call.
        /// </summary>
        protected Dictionary<string, AbstractDialogueCoroutine> _coroutines;
        protected bool _hasValidTags;

        #region VerifyTagsMethod

        /// <summary>
        /// Logs and returns false for a name already present (ignoring case), then for a null
        /// coroutine, so a rejected call leaves the registry unchanged.
        /// </summary>
        public bool AddCoroutine(string name, AbstractDialogueCoroutine coroutine)
        {
            if (_coroutines == null) { _coroutines = new Dictionary<string, AbstractDialogueCoroutine>(StringComparer.OrdinalIgnoreCase); }
            if (_coroutines.ContainsKey(name))
            {
                Log.Error("Dialogue", $"Could not add dialogue coroutine, since '{name}' was already added");
                return false;
            }

            if (coroutine == null)
            {
                Log.Error("Dialogue", $"Could not add dialogue coroutine, since coroutine was null");
                return false;
            }

            _coroutines.Add(name, coroutine);

            return true;
        }

        protected virtual string GetFirstTag(string tagsList)
        {
            // A tag list with a leading space gives an empty first tag, which CheckValidTags
            // rejects.
            var tags = tagsList.Split(' ');
            if (tags.Length == 0) { return null; }

            return tags[0];
        }

        /// <summary>
        /// Every line is scanned and the last link found wins. For "[[Go|Next]]" the text after the
        /// bar gives "Next"; for "[[Next]]" the text between the brackets gives "Next".
        /// </summary>
        public string ExtractNextNodeInfo(string nodeText)
        {
            string nextNodeInfo = "";

            string[] strings = nodeText.Split('\n');
            for (int i = 0; i < strings.Length; ++i)
            {
                if (strings[i].IndexOf("[[", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    int stIndex = strings[i].IndexOf("[[");
                    int edIndex = strings[i].IndexOf("]]");
                    int separator = strings[i].IndexOf("|");

                    if (stIndex != -1 && separator != -1 && edIndex != -1 && separator < edIndex)
                    {
                        nextNodeInfo = strings[i].Substring(separator + 1, edIndex - (separator + 1));
                    }
                    else if (stIndex != -1 && edIndex != -1)
                    {
                        nextNodeInfo = strings[i].Substring(stIndex + 2, edIndex - (stIndex + 2));
                    }
                }
            }

            return nextNodeInfo;
        }

        public string ExtractRawContent(string nodeText)
        {
            string nextNode = ExtractNextNodeInfo(nodeText);
            if (string.IsNullOrEmpty(nextNode))
            {
                return nodeText;
            }

            // Deletes every run of brackets and bars, then every occurrence of the link target.
            // For example, "Hi [[Go|Next]]" becomes "Hi GoNext", then "Hi Go".
            var rgx = new System.Text.RegularExpressions.Regex(@"(\[|\||\])+");

            string s = rgx.Replace(nodeText, "");

            return s.Replace(nextNode, "").Trim();
        }

        public virtual IEnumerator CheckValidTags(string tagsList)
        {
            // Resetting first keeps an earlier node's result from carrying over. Because this is
            // an iterator, nothing runs until the caller iterates it.
            _hasValidTags = false;

            if (string.IsNullOrEmpty(tagsList)) { yield break; }

            string firstTag = GetFirstTag(tagsList);
            if (string.IsNullOrEmpty(firstTag)) { yield break; }

            _hasValidTags = (_coroutines.ContainsKey(firstTag));

            yield break;
        }

        public virtual IEnumerator Run(Node tNode)
        {
            // The handler is started on the DialogueService instance, and this coroutine resumes
            // only after that handler finishes.
            yield return Singleton<DialogueService>.Instance.StartCoroutine(_coroutines[GetFirstTag(tNode.tag)].HandleTagExecution(tNode));
        }

        public virtual bool HasValidTags()
        {
            return _hasValidTags;
        }
        #endregion ExecuteTagsMethod
    }
}
