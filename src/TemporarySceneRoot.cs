/*
 * Holds a serialized scene name and object name and exposes both as read-only properties. Its
 * Awake and Start methods do nothing.
 */
using PRIBEVAN.Utils;
using UnityEngine;
using UnityEngine.Serialization;

public class TemporarySceneRoot : MonoBehaviour {
    [Scene]
    [SerializeField, FormerlySerializedAs("SourceScene")]
    string _sourceScene;
    [SerializeField, FormerlySerializedAs("SourceObject")]
    string _sourceObject;

    /// <summary>
    /// There are no setters, so these values come only from serialized data.
    /// </summary>
    public string SourceScene {
        get {
            return _sourceScene;
        }
    }

    public string SourceObject {
        get {
            return _sourceObject;
        }
    }

    private void Awake() {
    }

    void Start() {

    }
}
