/*
 * Builds a debug panel that changes game speed, damage and energy cheat flags, and places specific
 * gems on the board. Start reads the current time scale and CheatManager flags into the controls,
 * then wires every control. Each toggle writes its flag back to CheatManager and saves it at once.
 * The coordinate fields and dropdowns only update private fields. The create buttons read those
 * fields and replace the gem at that cell on the GamePlayContext board.
 */
using System.Collections.Generic;
using Assets.Scripts.Client.Common.Helpers;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Scripts.Client.GamePlay;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    class InGameCheatPanel : MonoBehaviour
    {
        public Slider SliderGameSpeed;
        public TMP_Text GameSpeedText;

        public Toggle TogglePlayer100XDamage;
        public Toggle TogglePlayerFixed1Damage;

        public Toggle ToggleEnemy100XDamage;
        public Toggle ToggleEnemyFixed1Damage;

        public Toggle Toggle100XEnergyCharge;


        public InputField CreateNormalGemInputX;
        public InputField CreateNormalGemInputY;
        public TMP_Dropdown CreateNormalGemElementDropDown;
        public Button ButtonCreateNormalGem;

        public InputField CreateSpecialGemInputX;
        public InputField CreateSpecialGemInputY;
        public TMP_Dropdown CreateSpecialGemElementDropDown;
        public Toggle ToggleIsColumnDestroyer;

        public Button ButtonCreateSpecialGem;

        public InputField CreateCrossLineBombGemInputX;
        public InputField CreateCrossLineBombGemInputY;
        public Button ButtonCreateCrossLineBombGem;

        public InputField CreatePrecisionBombGemInputX;
        public InputField CreatePrecisionBombGemInputY;
        public Button ButtonCreatePrecisionBombGem;

        /// <summary>
        /// Scale between the slider position and Time.timeScale: the slider value is multiplied by
        /// this, so a slider value of 1 gives a time scale of 3.
        /// </summary>
        private const float MaxGameSpeed = 3f;

        /// <summary>
        /// Cells and options picked for each create button, kept up to date by the field, dropdown
        /// and toggle listeners wired in Start and read only when the matching button is clicked.
        /// </summary>
        private int _normalGemX;
        private int _normalGemY;
        private GemElement _normalGemElement;

        private int _specialGemX;
        private int _specialGemY;
        private GemElement _specialGemElement;
        private bool _isColumnDestroyer;

        private int _crossLineBombGemX;
        private int _crossLineBombGemY;

        private int _precisionBombGemX;
        private int _precisionBombGemY;

        /// <summary>
        /// Controls are given their starting values before any listener is added, so this first
        /// sync does not run the handlers or call CheatManager.Save.
        /// </summary>
        void Start()
        {
            // Converts the current time scale back to a slider position, e.g. a time scale of 1
            // gives 1 / 3 ≈ 0.333.
            SliderGameSpeed.value = Time.timeScale / MaxGameSpeed;
            GameSpeedText.text = Time.timeScale.ToString("F2");

            TogglePlayer100XDamage.isOn = CheatManager.Instance.GamePlay100XDamage;
            TogglePlayerFixed1Damage.isOn = CheatManager.Instance.GamePlayFixed1Damage;
            ToggleEnemy100XDamage.isOn = CheatManager.Instance.Enemy100XDamage;
            ToggleEnemyFixed1Damage.isOn = CheatManager.Instance.EnemyFixed1Damage;
            Toggle100XEnergyCharge.isOn = CheatManager.Instance.EnergyCharge100X;

            SliderGameSpeed.onValueChanged.AddListener(OnGameSpeedChanged);
            TogglePlayer100XDamage.onValueChanged.AddListener(OnPlayer100XDamageValueChanged);
            TogglePlayerFixed1Damage.onValueChanged.AddListener(OnPlayerFixed1DamageValueChanged);
            ToggleEnemy100XDamage.onValueChanged.AddListener(OnEnemy100XDamageValueChanged);
            ToggleEnemyFixed1Damage.onValueChanged.AddListener(OnEnemyFixed1DamageValueChanged);
            Toggle100XEnergyCharge.onValueChanged.AddListener(On100XEnergyChargeValueChanged);

            // A one-character integer field holds at most one digit, so coordinates typed here
            // range from 0 to 9. When the text does not parse, as with an empty field or a lone
            // minus sign, TryParse fails and the last stored coordinate is kept.
            CreateNormalGemInputX.characterLimit = 1;
            CreateNormalGemInputX.contentType = InputField.ContentType.IntegerNumber;
            CreateNormalGemInputX.text = "0";
            CreateNormalGemInputX.onValueChanged.AddListener((s) => { int value; if (int.TryParse(s, out value)) _normalGemX = value; });

            CreateNormalGemInputY.characterLimit = 1;
            CreateNormalGemInputY.contentType = InputField.ContentType.IntegerNumber;
            CreateNormalGemInputY.text = "0";
            CreateNormalGemInputY.onValueChanged.AddListener((s) => { int value; if (int.TryParse(s, out value)) _normalGemY = value; });

            CreateNormalGemElementDropDown.options.Clear();
            CreateNormalGemElementDropDown.AddOptions(new List<TMP_Dropdown.OptionData>()
            {
                new GemElementOptionData(GemElement.Gold, "Gold"), 
                new GemElementOptionData(GemElement.Wood, "Wood"), 
                new GemElementOptionData(GemElement.Water, "Water"), 
                new GemElementOptionData(GemElement.Fire, "Fire"),
                new GemElementOptionData(GemElement.Earth, "Earth"),
            });
            // The option index is cast straight to GemElement and the option's Element property is
            // not read, so the order of the list decides which element each index gives.
            CreateNormalGemElementDropDown.onValueChanged.AddListener(value => { _normalGemElement = (GemElement)value; });
            // Runs the listener by hand for index 0, so the stored element matches the first
            // option before the user picks anything.
            CreateNormalGemElementDropDown.onValueChanged.Invoke(0);

            ButtonCreateNormalGem.onClick.AddListener(() =>
            {
                CreateNormalGem(_normalGemX, _normalGemY, _normalGemElement);
            });

            CreateSpecialGemInputX.characterLimit = 1;
            CreateSpecialGemInputX.contentType = InputField.ContentType.IntegerNumber;
            CreateSpecialGemInputX.text = "0";
            CreateSpecialGemInputX.onValueChanged.AddListener((s) => { int value; if (int.TryParse(s, out value)) _specialGemX = value; });

            CreateSpecialGemInputY.characterLimit = 1;
            CreateSpecialGemInputY.contentType = InputField.ContentType.IntegerNumber;
            CreateSpecialGemInputY.text = "0";
            CreateSpecialGemInputY.onValueChanged.AddListener((s) => { int value; if (int.TryParse(s, out value)) _specialGemY = value; });

            CreateSpecialGemElementDropDown.options.Clear();
            CreateSpecialGemElementDropDown.AddOptions(new List<TMP_Dropdown.OptionData>()
            {
                new GemElementOptionData(GemElement.Gold, "Gold"), 
                new GemElementOptionData(GemElement.Wood, "Wood"), 
                new GemElementOptionData(GemElement.Water, "Water"), 
                new GemElementOptionData(GemElement.Fire, "Fire"),
                new GemElementOptionData(GemElement.Earth, "Earth"),
            });
            CreateSpecialGemElementDropDown.onValueChanged.AddListener(value => { _specialGemElement = (GemElement)value; });
            CreateSpecialGemElementDropDown.onValueChanged.Invoke(0);

            // The field starts false, so the toggle starts off and the special gem is not a column
            // destroyer until it is switched on.
            ToggleIsColumnDestroyer.isOn = _isColumnDestroyer;
            ToggleIsColumnDestroyer.onValueChanged.AddListener((isOn) => { _isColumnDestroyer = isOn; });

            ButtonCreateSpecialGem.onClick.AddListener(() =>
            {
                CreateSpecialGem(_specialGemX, _specialGemY, _specialGemElement, _isColumnDestroyer);
            });

            CreateCrossLineBombGemInputX.characterLimit = 1;
            CreateCrossLineBombGemInputX.contentType = InputField.ContentType.IntegerNumber;
            CreateCrossLineBombGemInputX.text = "0";
            CreateCrossLineBombGemInputX.onValueChanged.AddListener((s) => { int value; if (int.TryParse(s, out value)) _crossLineBombGemX = value; });

            CreateCrossLineBombGemInputY.characterLimit = 1;
            CreateCrossLineBombGemInputY.contentType = InputField.ContentType.IntegerNumber;
            CreateCrossLineBombGemInputY.text = "0";
            CreateCrossLineBombGemInputY.onValueChanged.AddListener((s) => { int value; if (int.TryParse(s, out value)) _crossLineBombGemY = value; });

            ButtonCreateCrossLineBombGem.onClick.AddListener(() =>
            {
                CreateCrossLineBombGem(_crossLineBombGemX, _crossLineBombGemY);
            });

            CreatePrecisionBombGemInputX.characterLimit = 1;
            CreatePrecisionBombGemInputX.contentType = InputField.ContentType.IntegerNumber;
            CreatePrecisionBombGemInputX.text = "0";
            CreatePrecisionBombGemInputX.onValueChanged.AddListener((s) => { int value; if (int.TryParse(s, out value)) _precisionBombGemX = value; });

            CreatePrecisionBombGemInputY.characterLimit = 1;
            CreatePrecisionBombGemInputY.contentType = InputField.ContentType.IntegerNumber;
            CreatePrecisionBombGemInputY.text = "0";
            CreatePrecisionBombGemInputY.onValueChanged.AddListener((s) => { int value; if (int.TryParse(s, out value)) _precisionBombGemY = value; });

            ButtonCreatePrecisionBombGem.onClick.AddListener(() =>
            {
                CreatePrecisionBombGem(_precisionBombGemX, _precisionBombGemY);
            });
        }

        /// <summary>
        /// Each cheat toggle handler copies the new state into CheatManager and saves right away,
        /// so every click is stored and is what Start reads the next time the panel starts.
        /// </summary>
        void OnPlayer100XDamageValueChanged(bool isOn)
        {
            CheatManager.Instance.GamePlay100XDamage = isOn;
            CheatManager.Instance.Save();
        }

        void OnPlayerFixed1DamageValueChanged(bool isOn)
        {
            CheatManager.Instance.GamePlayFixed1Damage = isOn;
            CheatManager.Instance.Save();
        }

        void OnEnemy100XDamageValueChanged(bool isOn)
        {
            CheatManager.Instance.Enemy100XDamage = isOn;
            CheatManager.Instance.Save();
        }

        void OnEnemyFixed1DamageValueChanged(bool isOn)
        {
            CheatManager.Instance.EnemyFixed1Damage = isOn;
            CheatManager.Instance.Save();
        }

        void On100XEnergyChargeValueChanged(bool isOn)
        {
            CheatManager.Instance.EnergyCharge100X = isOn;
            CheatManager.Instance.Save();
        }

        /// <summary>
        /// Maps the slider position to a time scale and shows it to two decimals, e.g. a slider
        /// value of 0.5 gives 1.5, shown as "1.50".
        /// </summary>
        void OnGameSpeedChanged(float gameSpeed)
        {
            Time.timeScale = gameSpeed * MaxGameSpeed;
            GameSpeedText.text = Time.timeScale.ToString("F2");
        }

        /// <summary>
        /// Replaces the gem at (x, y) by destroying the one there and creating a normal gem of the
        /// chosen element at that cell. The coordinates are not checked here, so any digit from the
        /// field reaches the board indexer as typed.
        /// </summary>
        void CreateNormalGem(int x, int y, GemElement element)
        {
            var gemBoard = GamePlayContext.Instance.GemBoard;

            gemBoard.DestroyGem(gemBoard[x, y]);
            gemBoard.CreateNormalGem(element, new GemLocation(x,y), 1f, 0f);
        }

        /// <summary>
        /// Same replace steps as for a normal gem, with the column destroyer flag passed to
        /// CreateSpecialGem.
        /// </summary>
        void CreateSpecialGem(int x, int y, GemElement element, bool isColumnDestroyer)
        {
            var gemBoard = GamePlayContext.Instance.GemBoard;

            gemBoard.DestroyGem(gemBoard[x, y]);
            gemBoard.CreateSpecialGem(isColumnDestroyer, element, new GemLocation(x, y), 1f, 0f);
        }

        /// <summary>
        /// Calls CreateSuperGem with true, after clearing the cell the same way as the other create
        /// methods.
        /// </summary>
        void CreateCrossLineBombGem(int x, int y)
        {
            var gemBoard = GamePlayContext.Instance.GemBoard;

            gemBoard.DestroyGem(gemBoard[x, y]);
            gemBoard.CreateSuperGem(true, new GemLocation(x, y), 1f, 0f);
        }

        /// <summary>
        /// Same steps as the cross line bomb, but passes false to CreateSuperGem.
        /// </summary>
        void CreatePrecisionBombGem(int x, int y)
        {
            var gemBoard = GamePlayContext.Instance.GemBoard;

            gemBoard.DestroyGem(gemBoard[x, y]);
            gemBoard.CreateSuperGem(false, new GemLocation(x, y), 1f, 0f);
        }

        /// <summary>
        /// Dropdown option that keeps a GemElement next to its display label.
        /// </summary>
        class GemElementOptionData : TMP_Dropdown.OptionData
        {
            public GemElement Element { get; private set; }

            public GemElementOptionData(GemElement element, string text) : base(text)
            {
                Element = element;
            }
        }
    }
}
