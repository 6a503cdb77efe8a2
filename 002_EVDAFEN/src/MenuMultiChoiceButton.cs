/*
 * Turns a split button's value label into a selector that cycles through a list of option strings,
 * moving one step per click and wrapping from the last option back to the first.
 */
using UnityEngine;
using Quaravel.Localisation;

public class MenuMultiChoiceButton : MenuSplitButton {

    private int _selectedIndex = 0;
    private string[] _stringOptions;
    private bool _isLocalised = true;

    public bool IsLocalized {
        get { return _isLocalised; }
        set { _isLocalised = value; }
    }

    /// <summary>
    /// The setter does not clamp, so it expects an index within the current options.
    /// </summary>
    public int SelectedIndex {
        get { return _selectedIndex; }
        set { 
            _selectedIndex = value;
            UpdateStatus();
        }
    }

    /// <summary>
    /// Options are translated through the localisation manager unless IsLocalized is off. The index
    /// is clamped into the new range (0 when the list is empty), but the label changes only on the
    /// next click, Start or SelectedIndex set.
    /// </summary>
    public void SetStringIDs(string[] pStringIds) {
        _stringOptions = new string[pStringIds.Length];
        if (_isLocalised) {
            for (int i = 0; i < pStringIds.Length; ++i) {
                _stringOptions[i] = LocalisationManager.Instance.GetTextValue(pStringIds[i]);
            }
        }
        else
        {
            for (int i = 0; i < pStringIds.Length; ++i)
            {
                _stringOptions[i] = pStringIds[i];
            }
        }
        _selectedIndex = Mathf.Clamp(_selectedIndex, 0, Mathf.Max(0, _stringOptions.Length - 1));
    }

    private void Start() {
        UpdateStatus();
    }

    public override void OnClick()
    {
        base.OnClick();
        if (_stringOptions != null && _stringOptions.Length > 0) {
            // Example: with three options, index 2 wraps to 0.
            _selectedIndex = (_selectedIndex + 1) % _stringOptions.Length;
        }
        UpdateStatus();
    }
    
    private void UpdateStatus()
    {
        if (_stringOptions != null && _stringOptions.Length > 0)
        {
            ValueLabel = _stringOptions[_selectedIndex];
        }
        else
        {
            ValueLabel = string.Empty;
        }
    }
}
