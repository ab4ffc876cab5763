/*
 * Defines rows that show one list element. The non-generic base lets a Container set and click
 * rows through object, while RowScript<T> casts to T and forwards, so an element of the wrong type
 * throws InvalidCastException.
 */
using UnityEngine;

abstract class RowScript : RowScriptBase
{
    public abstract object SelfElement { get; set; }

    public abstract void SetProps(object _selfElement, Container _c, int listIndex);
    public abstract void OnClick();
}

class RowScript<T> : RowScript
{
    public UILabel label;

    public T selfElement;

    public override object SelfElement
    {
        get
        {
            return selfElement;
        }
        set
        {
            selfElement = (T)value;
        }
    }

    public override void SetProps(object _selfElement, Container _c, int listIndex)
    {
        SetProps((T)_selfElement, _c, listIndex);
    }

    public virtual void SetProps(T _selfElement, Container _c, int listIndex)
    {
        selfElement = _selfElement;
        this.Container = _c;
    }

    public override void OnClick()
    {
        // Hands the stored element back to the container that SetProps assigned.
        this.Container.ElementClicked(SelfElement);
    }
}
