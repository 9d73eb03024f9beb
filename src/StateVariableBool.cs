/*
 * Wraps a bool that remembers its initial value and the value it held before the last change, so
 * callers can reset to the start or undo one step. Assigning through value or Set, and calling
 * Reset or Revert, first moves the current value into previousValue.
 */
using UnityEngine;
using System;

[System.Serializable]
public class StateVariableBool : System.IEquatable<StateVariableBool> {
    [SerializeField]
    bool m_originalValue;

    bool m_previousValue;

    [SerializeField]
    bool m_value;

    public StateVariableBool( bool initValue = false ) {
		Init( initValue );
    }

    public bool value {
        get {
            return( m_value );
        }
        set {
            m_previousValue = m_value;
            m_value = value;
            return;
        }
    }

    public bool previousValue {
        get {
            return( m_previousValue );
        }
    }

    public bool initialValue {
        get {
            return( m_originalValue );
        }
    }

    // Initializer
    public void Init( bool initValue ) {
        m_originalValue = initValue;
        m_previousValue = initValue;
        m_value         = initValue;
    }

    /// <summary>
    /// Keeps the value being replaced in previousValue, so a Revert right after Reset brings it
    /// back.
    /// </summary>
    public void Reset() {
        m_previousValue = m_value;
        m_value         = m_originalValue;
        return;
    }

    /// <summary>
    /// Swaps the current and previous values, so a second Revert undoes the first. After
    /// Init(false) and value = true, Revert gives false with previous true, and a second Revert
    /// gives true again.
    /// </summary>
    public void Revert() {
        bool tmp = m_previousValue;

        m_previousValue = m_value;
        m_value         = tmp;
        return;
    }

    public bool Get() {
        return( value );
    }

    public void Set( bool val ) {
        value = val;
        return;
    }

    // Operator overload
    public static bool operator == ( StateVariableBool c1, bool c2 ) {
        return( c1.value == c2 );
    }
    
    public static bool operator != ( StateVariableBool c1, bool c2 ) {
        return( c1.value != c2 );
    }

    // Override "Equals" method
    public override bool Equals( object obj ) {
        if( !( obj is StateVariableBool ) ) {
            return( false );
        }
        
        return( Equals( (StateVariableBool)obj ) );
    }
    
    // Override "GetHashCode" method
    public override int GetHashCode() {
        return( base.GetHashCode() );
    }
    
    // Override "ToString"
    public override string ToString() {
        return( value.ToString() );
    }

    /////////////////////////////////////////////////////////////////
    // Original implicit cast mechanism
    /////////////////////////////////////////////////////////////////
    public static implicit operator StateVariableBool( bool value ) {
        // Each conversion from bool creates a new instance whose initial, previous and current
        // values all equal that bool.
        return( new StateVariableBool( value ) );
    }

    public static implicit operator bool( StateVariableBool value ) {
        return( value.value );
    }

    /////////////////////////////////////////////////////////////////
    // Override : System.IEquatable<T>
    /////////////////////////////////////////////////////////////////
    public bool Equals( StateVariableBool other ) {
        // Compares current values only; initial and previous values are ignored.
        return( value == other.value );
    }
}
