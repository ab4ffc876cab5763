/*
 * Binds a value read by reflection from a source object or component onto a property of a target
 * object or component. A binding without a target can also serve as a data context for
 * BindingScripts further down the transform hierarchy. ReevaluateBinding drives everything: it
 * clears state, resolves the target setter, then resolves a local source or the nearest ancestor
 * data context. It then either subscribes to the source's INotifyPropertyChanged events or
 * broadcasts itself to child bindings. Values flow through GetSourceValue, which applies
 * Converter, and UpdateValue, which either writes the target or raises SourceChanged so dependents
 * pull again.
 */
using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// A MonoBehavior hook script
/// </summary>
public class BindingScript : MonoBehaviour {

    /// <summary>
    /// Sentinel distinct from null, so GetSourceValue can tell "nothing was read" apart from a
    /// property that returned null.
    /// </summary>
    private static object _noValue = new object();

    private object _sourceObject = null;
    private Func<object, object> _converter = null;
    /// <summary>
    /// Identity fallback returned by Converter while no converter is assigned, so GetSourceValue
    /// can always call Converter.
    /// </summary>
    private static Func<object, object> _defaultConverter = x => x;

    /// <summary>
    /// Ancestor binding this one currently draws its source from; it is set only in
    /// SubscribeToDataContext and cleared by UnsubscribeFromDataContext.
    /// </summary>
    private BindingScript _dataContextOwner = null;
    private MethodInfo _getMethodInfo = null;
    private MethodInfo _setMethodInfo = null;
    private object _sourceOwner = null;
    private object _targetOwner = null;
    /// <summary>
    /// True only while OnSourcePropertyChanged is attached to _sourceOwner; Subscribe leaves it
    /// false for owners that do not implement INotifyPropertyChanged.
    /// </summary>
    private bool _subscribed = false;

    [SerializeField]
    private bool _alwaysProvidesDataContext = false;
    [SerializeField]
    private GameObject _sourceGameObject;
    [SerializeField]
    private string _sourceComponent;
    [SerializeField]
    private string _sourceProperty;
    [SerializeField]
    private GameObject _targetGameObject;
    [SerializeField]
    private string _targetComponent;
    [SerializeField]
    private string _targetProperty;
    /// <summary>
    /// Inspector toggle polled by Update to trigger one ReevaluateBinding(true); Awake clears it so
    /// a saved true does not fire on the first frame.
    /// </summary>
    [SerializeField]
    private bool _forceUpdateNow = false;

    /// <summary>
    /// Represents a "no value" type, like null.
    /// </summary>
    public static object NoValue {
        get {
            return _noValue;
        }
    }

    public event EventHandler SourceChanged;
    
    /// <summary>
    /// True when forced, or when there is no TargetObject and the source is either a SourceObject
    /// or a SourceComponent with no TargetComponent. For example, SourceComponent set with both
    /// target fields empty gives true, while also setting TargetComponent gives false.
    /// </summary>
    public bool ProvidesDataContext {
        get {
            return AlwaysProvidesDataContext || ((TargetObject == null) && (SourceObject != null || (!string.IsNullOrEmpty(SourceComponent) && string.IsNullOrEmpty(TargetComponent))));
        }
    }

    public bool UsesParentDataContext {
        get {
            return _dataContextOwner != null;
        }
    }

    /// <summary>
    /// Checked by child bindings before pulling a value; it is true once a source owner or a target
    /// setter has been resolved.
    /// </summary>
    public bool HasSourceValue {
        get {
            return _sourceOwner != null || _setMethodInfo != null;
        }
    }

    public object SourceObject {
        get {
            return _sourceObject;
        }
        set {
            _sourceObject = value;
            ReevaluateBinding(true);
        }
    }
    /// <summary>
    /// Unlike the other binding inputs, assigning this (or AlwaysProvidesDataContext or Converter)
    /// does not re-run ReevaluateBinding, so the caller has to trigger it.
    /// </summary>
    public object TargetObject { get; set; }

    public bool AlwaysProvidesDataContext {
        get {
            return _alwaysProvidesDataContext;
        }
        set {
            _alwaysProvidesDataContext = value;
        }
    }

    public GameObject SourceGameObject {
        get {
            return _sourceGameObject;
        }
        set {
            _sourceGameObject = value;
            ReevaluateBinding(true);
        }
    }

    public string SourceComponent {
        get {
            return _sourceComponent;
        }
        set {
            _sourceComponent = value;
            ReevaluateBinding(true);
        }
    }

    public string SourceProperty {
        get {
            return _sourceProperty;
        }
        set {
            _sourceProperty = value;
            ReevaluateBinding(true);
        }
    }

    public GameObject TargetGameObject {
        get {
            return _targetGameObject;
        }
        set {
            _targetGameObject = value;
            ReevaluateBinding(true);
        }
    }

    public string TargetComponent {
        get {
            return _targetComponent;
        }
        set {
            _targetComponent = value;
            ReevaluateBinding(true);
        }
    }

    public string TargetProperty {
        get {
            return _targetProperty;
        }
        set {
            _targetProperty = value;
            ReevaluateBinding(true);
        }
    }
    public Func<object, object> Converter {
        get {
            return _converter ?? _defaultConverter;
        }
        set {
            _converter = value;
        }
    }


	// Use this for initialization
	private void Awake () {
        _forceUpdateNow = false;
        // Exceptions from resolving the binding are passed to XCode.NSLog and then rethrown, so
        // Awake still fails.
        try {
            ReevaluateBinding(true);
        } catch (Exception e) {
            XCode.NSLog(e);
            throw;
        }
	}
	
	private void Start () {

	}

    /// <summary>
    /// Detaches from both the source's PropertyChanged and the parent's SourceChanged so neither
    /// keeps calling into a destroyed component.
    /// </summary>
    void OnDestroy() {
        Unsubscribe();
        UnsubscribeFromDataContext();
    }

    public void ReevaluateBinding(bool forceUpdate) {
        // Clearing first means unsubscribing happens against the old _sourceOwner before it is
        // replaced.
        ResetBinding();
        // The target is resolved before the source because SubscribeToDataContext calls
        // UpdateValue at once, and UpdateValue needs _setMethodInfo to decide whether to write the
        // target or raise SourceChanged.
        bool targetResolved = ResolveTarget();

        // A local SourceObject or SourceComponent takes precedence; ancestors are searched for a
        // data context only when neither is set.
        bool sourceResolved = ResolveLocalSource() ||
            ResolveDataContext();

        // With a target, the binding listens for source property changes; without one, it acts as
        // a source and offers itself to child bindings.
        if (sourceResolved) {
            if (targetResolved) {
                Subscribe();
            } else {
                BroadcastAsDataContext();
            }
            // Pushes the current value once; without this the target keeps its old value until the
            // source next reports a change.
            if (forceUpdate) {
                UpdateValue();
            }
        }
    }

    /// <summary>
    /// Takes the source owner from SourceObject, or else from the SourceComponent found on
    /// SourceGameObject (or on this GameObject when that is null), then caches the getter of
    /// SourceProperty. It returns false when neither source input is set, and throws
    /// BindingException when a named component cannot be found.
    /// </summary>
    private bool ResolveLocalSource() {
        if (SourceObject != null) {
            _sourceOwner = SourceObject;
        } else if (!string.IsNullOrEmpty(SourceComponent)) {
            if (SourceGameObject != null) {
                _sourceOwner = SourceGameObject.GetComponent(SourceComponent);
            }
            else {
                _sourceOwner = GetComponent(SourceComponent);
            }
            
            if (_sourceOwner == null) {
                throw new BindingException("Invalid source component");
            }
        }

        if (_sourceOwner == null) {
            return false;
        }

        // With no SourceProperty the owner object itself becomes the value, because GetSourceValue
        // falls back to _sourceOwner.
        if (!string.IsNullOrEmpty(SourceProperty)) {
            PropertyInfo propertyInfo = GetProperty(_sourceOwner, SourceProperty);
            // GetGetMethod returns null for a property without a public getter, which makes
            // GetSourceValue use the owner instead.
            _getMethodInfo = propertyInfo.GetGetMethod();
        }

        return true;
    }
    /// <summary>
    /// Mirrors ResolveLocalSource for the target, but returns false at once when TargetProperty is
    /// empty, so a target needs both an owner and a property name.
    /// </summary>
    private bool ResolveTarget() {
        if (string.IsNullOrEmpty(TargetProperty)) {
            return false;
        }
        if (TargetObject != null) {
            _targetOwner = TargetObject;
        } else if (!string.IsNullOrEmpty(TargetComponent)) {
            if (TargetGameObject != null) {
                _targetOwner = TargetGameObject.GetComponent(TargetComponent);
            }
            else {
                _targetOwner = GetComponent(TargetComponent);
            }
            
            if (_targetOwner == null) {
                throw new BindingException("Invalid target component");
            }
        }

        if (_targetOwner == null) {
            return false;
        }

        PropertyInfo propertyInfo = GetProperty(_targetOwner, TargetProperty);
        // A null setter, from a property without a public setter, makes UpdateValue treat this
        // binding as a raw source.
        _setMethodInfo = propertyInfo.GetSetMethod();

        return true;
    }

    private void OnSourceChanged() {
        // Copied to a local so the delegate checked for null is the same one that gets invoked.
        var handler = SourceChanged;
        if (handler != null) {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Walks up from the parent transform, never this one, and returns the first BindingScript
    /// whose ProvidesDataContext is true. For example, if the parent has no BindingScript and the
    /// grandparent has a providing one, the grandparent is returned. The final check is needed
    /// because the loop can also stop at the root with a non-providing script left in bs.
    /// </summary>
    private BindingScript FindDataContext() {
        var parent = transform.parent;
        BindingScript bs = null;
        while (parent != null && (bs == null || !bs.ProvidesDataContext)) {
            bs = parent.GetComponent<BindingScript>();
            parent = parent.parent;
        }

        if (bs != null && bs.ProvidesDataContext) {
            return bs;
        }
        return null;
    }

    private bool ResolveDataContext() {
        
        var bs = FindDataContext();
        if (bs == null) {
            return false;
        }

        SubscribeToDataContext(bs);

        return true;
    }

    /// <summary>
    /// Replaces any previous owner, pulls the owner's value when it has one, listens for its
    /// SourceChanged and pushes the value to the target at once.
    /// </summary>
    private void SubscribeToDataContext(BindingScript bs) {
        if (_dataContextOwner != null) {
            UnsubscribeFromDataContext();
        }

        _dataContextOwner = bs;
        // An owner with neither a source owner nor a setter has nothing to read yet; its later
        // SourceChanged supplies the value through OnContextOwnerChanged.
        if (bs.HasSourceValue) {
            ResolveRemoteSource();
        }
        
        bs.SourceChanged += OnContextOwnerChanged;
        UpdateValue();
    }

    private void ResolveRemoteSource() {
        // The parent's converted value becomes this binding's source owner, and SourceProperty is
        // looked up on that value's runtime type.
        _sourceOwner = _dataContextOwner.GetSourceValue();
        if (!string.IsNullOrEmpty(SourceProperty)) {
            PropertyInfo propertyInfo = GetProperty(_sourceOwner, SourceProperty);
            _getMethodInfo = propertyInfo.GetGetMethod();
        }
    }

    private void UnsubscribeFromDataContext() {
        if (_dataContextOwner == null) {
            return;
        }
        _dataContextOwner.SourceChanged -= OnContextOwnerChanged;
        _dataContextOwner = null;
    }

    private void BroadcastAsDataContext() {
        // GetComponentsInChildren also returns this component, which is why it is skipped below.
        var children = GetComponentsInChildren<BindingScript>();
        foreach (var child in children) {
            if (child == this) {
                continue;
            }
            child.OnParentDataContextAdded(this);
        }
    }

    /// <summary>
    /// Only bindings with a resolved target and no local source accept a new data context. One that
    /// already has an owner keeps it while that owner is still what FindDataContext returns.
    /// </summary>
    private void OnParentDataContextAdded(BindingScript bs) {
        if (_targetOwner == null || string.IsNullOrEmpty(TargetProperty)) {
            return;
        }
        if (SourceObject != null ||
            !string.IsNullOrEmpty(SourceComponent)) {
            return;
        }
        if (_dataContextOwner != null) {
            var existing = FindDataContext();
            if (existing == _dataContextOwner) {
                // has existing - quit
                return;
            }
        }

        SubscribeToDataContext(bs);
    }

    /// <summary>
    /// Runs when the data-context owner raises SourceChanged: it re-reads the owner's value and, if
    /// the reference differs, moves the property subscription to the new object.
    /// </summary>
    private void OnContextOwnerChanged(object sender, EventArgs e) {
        object newSourceValue = _dataContextOwner.GetSourceValue();

        if (newSourceValue == _sourceOwner) {
            // no change
            return;
        }

        // The cached getter is reused when the new value has the same type as the old one; a null
        // value drops the getter, and a new type re-resolves SourceProperty.
        if (_dataContextOwner.HasSourceValue) {
            if (newSourceValue == null) {
                _getMethodInfo = null;
            } else if ((_sourceOwner == null) || (_sourceOwner.GetType() != newSourceValue.GetType())) {
                ResolveRemoteSource();
            }
        }

        // Unsubscribe must run before _sourceOwner is replaced, since it detaches from whatever
        // _sourceOwner holds at the time.
        Unsubscribe();
        _sourceOwner = newSourceValue;
        Subscribe();
        UpdateValue();
    }

    private void Subscribe() {
        // Any earlier subscription is dropped first so the handler is never attached twice.
        if (_subscribed) {
            Unsubscribe();
        }

        var observableSourceOwner = _sourceOwner as System.ComponentModel.INotifyPropertyChanged;
        if (observableSourceOwner != null) {
            observableSourceOwner.PropertyChanged += OnSourcePropertyChanged;
            _subscribed = true;
        }
    }

    private void Unsubscribe() {
        if (!_subscribed) {
            return;
        }

        var observableSourceOwner = _sourceOwner as System.ComponentModel.INotifyPropertyChanged;
        if (observableSourceOwner != null) {
            observableSourceOwner.PropertyChanged -= OnSourcePropertyChanged;
            _subscribed = false;
        }
    }

    private void OnSourcePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
        // Changes to other properties of the source are ignored.
        if (e.PropertyName != _sourceProperty) {
            return;
        }
        UpdateValue();
    }

    /// <summary>
    /// Reads the cached getter if there is one, else the owner itself, else NoValue, then applies
    /// Converter. When nothing was read and a target setter exists, NoValue is replaced by the
    /// default of the setter's parameter type, for example 0 for an int property or null for a
    /// string.
    /// </summary>
    private object GetSourceValue() {
        object sourceValue = _noValue;

        if (_getMethodInfo != null) {
            // got a property
            sourceValue = _getMethodInfo.Invoke(_sourceOwner, null);
        }
        else if (_sourceOwner != null) {
            // no property specified: just getting the object
            sourceValue = _sourceOwner;
        }

        if (sourceValue == _noValue && _setMethodInfo != null) {
            sourceValue = GetDefault(_setMethodInfo.GetParameters()[0].ParameterType);
        }

        return Converter(sourceValue);
    }

    public void UpdateValue() {
        // A binding without a target setter only raises SourceChanged, and only when it provides a
        // data context, so child bindings re-pull through OnContextOwnerChanged.
        if (_setMethodInfo == null) {
            // this is a raw source, notify everyone.
            if (ProvidesDataContext) {
                OnSourceChanged();
            }
        } else {
            // Each call reads the source again and writes the result through the setter by
            // reflection.
            _setMethodInfo.Invoke(_targetOwner, new[] { GetSourceValue() });
        }
    }

    private void ResetBinding() {
        // Unsubscribing runs before the owner fields are nulled because Unsubscribe needs the
        // current _sourceOwner.
        Unsubscribe();
        UnsubscribeFromDataContext();
        _sourceOwner = null;
        _targetOwner = null;
        _getMethodInfo = null;
        _setMethodInfo = null;
    }

    // Update is called once per frame
    private void Update () {
        if (_forceUpdateNow) {
            _forceUpdateNow = false;
            ReevaluateBinding(true);
        }
    }

    private static object GetDefault(Type type) {
        // Activator.CreateInstance on a value type gives its zeroed value; reference types default
        // to null.
        if (type.IsValueType) {
            return Activator.CreateInstance(type);
        }
        return null;
    }

    /// <summary>
    /// Type.GetProperty looks up public properties by name; a missing one throws BindingException
    /// naming both the property and the type.
    /// </summary>
    private static PropertyInfo GetProperty(object owner, string propertyName) {
        var type = owner.GetType();
        var propertyInfo = type.GetProperty(propertyName);
        if (propertyInfo == null) {
            throw new BindingException(string.Format("Could not find property '{0}' on type {1}", propertyName, type));
        }
        return propertyInfo;
    }
}

/// <summary>
/// Raised for components and properties that cannot be resolved; it propagates out of
/// ReevaluateBinding and out of the property setters that call it.
/// </summary>
class BindingException : System.Exception {
    public BindingException(string message) : base(message)
    {
    }
}
