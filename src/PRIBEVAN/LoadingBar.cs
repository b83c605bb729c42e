/*
 * Drives a fill Image from a target fraction between 0 and 1. It also swaps a meter sprite and a
 * fill color chosen by which equal band the current fraction falls in. SetProgress checks the
 * range and stores the target, and Update copies the target into the current value on the next
 * frame through SetFillImmediate. That call sets fillAmount, raises OnFilled when the value
 * reaches 1, and refreshes the sprite and color. Awake treats a serialized 0 as 1 and sizes the
 * bands from the sprite array.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVAN
{
    public class LoadingBar : AbstractPanel, IProgressController
    {
        public Action OnFilled;
        
        [SerializeField]
        private Image _backgroundFillImage;

        [SerializeField]
        private Image _fillImage;

        [SerializeField]
        private Image _meterMax;

        [Range(0, 1)]
        [SerializeField]
        private float _targetPercentage;

        [Range(0, 1)]
        [SerializeField]
        private float _currentPercentage;
        
        [Range(0, 10)]
        [SerializeField]
        private float _speed;

        /// <summary>
        /// Band sprites in ascending order, one band for each entry. _meterColors is indexed with
        /// the same band number, so it needs at least as many entries.
        /// </summary>
        [SerializeField]
        public Sprite[] _meterMaxImages;
        
        [SerializeField]
        public Color[] _meterColors;

        [SerializeField]
        public Sprite[] StateImages;

        [SerializeField]
        public int CurrentPosition;

        /// <summary>
        /// Width of one band, 1 / _meterMaxImages.Length. It stays 0 until InitializeImages runs
        /// with a non-empty array.
        /// </summary>
        private float _sector;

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
            if (_fillImage == null)
            {
                _fillImage = gameObject.GetComponent<Image>();
            }
            // A serialized 0 is replaced with 1, so a bar cannot start empty from the inspector.
            if (_currentPercentage == 0)
            {
                _currentPercentage = 1;
            }
            if (_targetPercentage == 0)
            {
                _targetPercentage = 1;
            }

            // SetFillImmediate returns early when the value equals the current one. With both at
            // 1, fillAmount keeps whatever the Image was serialized with.
            SetFillImmediate(_targetPercentage);

            InitializeImages();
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
            // Both bounds are inclusive. For example, 1.2 is logged and ignored, and the target
            // stays unchanged.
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

        private void InitializeImages()
        {
            if (_meterMaxImages.Length == 0)
            {
                Log.Error("Util", "Loading bar meter Max Images array is empty, at least one image have to be added");
                return;
            }

            _sector = 1f / _meterMaxImages.Length;

            UpdateUIImage();

        }

        private void UpdateUIImage()
        {
            if (_meterMaxImages.Length == 0)
            {
                return;
            }

            // At exactly 1 the division below would give an index one past the last band, so the
            // last sprite and color are picked directly.
            if (_currentPercentage == 1)
            {
                _meterMax.sprite = _meterMaxImages[_meterMaxImages.Length - 1];

                var colorUIMax = _meterColors[_meterColors.Length - 1];

                _fillImage.color = colorUIMax;
                return;
            }

            // Example: 4 sprites give a band width of 0.25. A current value of 0.6 gives 0.6 /
            // 0.25 = 2.4, so band 2 is used.
            _meterMax.sprite = _meterMaxImages[(int)(_currentPercentage / _sector)];

            var colorUI = _meterColors[(int)(_currentPercentage / _sector)];

            _fillImage.color = colorUI;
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
            
            // The stored value's runtime type must be float exactly, and anything else is rejected
            // before Get is tried.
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
        /// Only the target changes here. The sprite and color are refreshed from the current value,
        /// which moves to the target on the next Update.
        /// </summary>
        public void SetFill(float percentage)
        {
            _targetPercentage = percentage;
            UpdateUIImage();
        }

        public void SetFillImmediate(float percentage)
        {
            if (percentage == _currentPercentage)
            {
                return;
            }

            _targetPercentage = percentage;
            _currentPercentage = percentage;
            _fillImage.fillAmount = _currentPercentage;

            // OnFilled fires each time the value reaches 1 through this method, not only the first
            // time.
            if (_currentPercentage == 1 && OnFilled != null)
            {
                OnFilled();
            }

            UpdateUIImage();
        }

        /// <summary>
        /// The bar jumps to the target in one frame rather than moving toward it gradually.
        /// </summary>
        private void Update()
        {
            if (_currentPercentage == _targetPercentage)
            {
                return;
            }

            SetFillImmediate(_targetPercentage);
        }
    }
}
