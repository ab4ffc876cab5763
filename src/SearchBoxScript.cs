/*
 * Base for search boxes that filter a container's list as the user types. Each input change marks
 * the container as searched, filters through the subclass's FilterList and reassigns the
 * container's list from GetList. Clear empties the input, relocalizes its text and removes the
 * filter.
 */
using System.Collections;
using System.Collections.Generic;

using P31;
using UnityEngine;

abstract class SearchBoxScript : MonoBehaviour
{
    public Container mContainer; // A reference to the main container.
    public UILocalize SearchboxLocalize;
    public bool InsideGrid;
    public UIInput Input;

    public abstract void FilterList(string filterString);

    protected string inputstring = string.Empty;
    protected bool isTyping;

    public virtual void Clear()
    {
        Input.value = string.Empty;
        Utils.Localize(SearchboxLocalize);
        FilterList(string.Empty);
        isTyping = false;
    }

    public virtual void Initialize()
    {
        if (Input != null)
        {
            EventDelegate.Add(Input.onChange, HandleInputOnChange);
        }
    }

    public bool AutoAwake = true;

    /// <summary>
    /// Initialize runs here only when AutoAwake is set; otherwise the subclass or owner must call
    /// it.
    /// </summary>
    protected void Awake()
    {
        if (AutoAwake)
        {
            Initialize();
        }
    }

    protected virtual void HandleInputOnChange()
    {
        string current = UIInput.current.value;
        string old = inputstring;

        //backspace on iphone turns the input.text into an empty string!
        if (UIInput.current.value == string.Empty || current.Length < old.Length)
        {
            isTyping = false;
        }
        if (isTyping)
        {
            mContainer.IsSearched = true;
            FilterList(UIInput.current.value);
        }
        else
        {
            mContainer.IsSearched = true;
            FilterList(UIInput.current.value);
            isTyping = true;
        }
        mContainer.CurrentList = GetList();
        inputstring = current;
    }

    protected abstract IList GetList();
}
