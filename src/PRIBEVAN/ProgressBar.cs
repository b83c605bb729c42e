/*
 * Shows a fraction between 0 and 1 either as an Image fill or as a Slider value, chosen by the
 * serialized ProgressBarType. SetProgress checks the range and stores the target. Update applies
 * the target on the next frame whenever it differs from the current value by at least
 * Mathf.Epsilon, and SetFillImmediate writes it to the chosen component.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PRIBEVAN
{
    public class ProgressBar : AbstractPanel, IProgressController
    {
        public UnityEvent OnFilled;
        public UnityEvent OnEmpty;
        
        [SerializeField]
        private ProgressBarType _type;

        [SerializeField]
        private Slider _slider;

        [SerializeField]
        private Image _fillImage;

        [Range(0, 1)]
        [SerializeField]
        private float _targetPercentage;

        [Range(0, 1)]
        [SerializeField]
        private float _currentPercentage;
        
        [Range(0, 10)]
        [SerializeField]
        private float _speed;

        private GameProperty _progressProperty;

        protected override void OnReset()
        {
            _currentPercentage = 1f;
            _targetPercentage = 1f;
            _speed = 1f;
        }

        protected override void OnAwake()
        {
            base.OnAwake();
            // Missing references are taken from the same GameObject, so the bar works when
            // attached directly to the Image or Slider.
            if (_fillImage == null)
            {
                _fillImage = gameObject.GetComponent<Image>();
            }
            if (_slider == null)
            {
                _slider = gameObject.GetComponent<Slider>();
            }
            // forcedOverride pushes the serialized value to the Image or Slider even when target
            // and current already match, so the visuals agree with the data from the first frame.
            SetFillImmediate(_targetPercentage, forcedOverride: true);
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            Game.Register(this);
        }

        public float GetProgress()
        {
            return _targetPercentage;
        }

        public void SetProgress(float value)
        {
            if (value < 0 || value > 1f)
            {
                Log.Error("Util", $"Loading bar SetProgress expects a float value as a percentage between 0 and 1, but got: {value}");
                return;
            }

            SetFill(value);
        }

        public void SetProgress(IProgressController progress)
        {
            var value = progress.GetProgress();

            SetProgress(value);
        }

        public void SetProgress(GameProperty value)
        {
            if (value is null)
            {
                Log.Error("Util", "GameProperty was null");
                return;
            }
            
            if (!value.IsSet())
            {
                Log.Error("Util", "GameProperty's value was not set");
                return;
            }
            
            if (value.Value.GetType() != typeof(float))
            {
                Log.Error("Util", $"Loading bar SetProgress expects type of float but got: {value.Type}");
                return;
            }
            
            if (value.Get(out float percentage))
            {
                SetProgress(percentage);
            }
        }

        /// <summary>
        /// Stores the target only. The visible change happens in the next Update.
        /// </summary>
        public void SetFill(float percentage)
        {
            _targetPercentage = percentage;
        }

        public void SetFillImmediate(float percentage, bool forcedOverride = false)
        {
            // Values closer than Mathf.Epsilon count as equal. forcedOverride bypasses that test.
            if (Mathf.Abs(percentage - _currentPercentage) < Mathf.Epsilon && !forcedOverride)
            {
                return;
            }

            // Target and current are set before the type check, so an unsupported type logs once
            // for each change rather than once every frame.
            _targetPercentage = percentage;
            _currentPercentage = percentage;
            if (_type == ProgressBarType.Image)
            {
                _fillImage.fillAmount = _currentPercentage;
            }
            else if (_type == ProgressBarType.Slider)
            {
                _slider.value = _currentPercentage;
            }
            else
            {
                Log.Error("Loading", $"Loading type not supported: {_type}");
            }
        }

        private void Update()
        {
            if (Mathf.Abs(_currentPercentage - _targetPercentage) < Mathf.Epsilon)
            {
                return;
            }

            SetFillImmediate(_targetPercentage);
        }
    }
}
