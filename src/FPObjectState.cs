/// <summary>
/// A state of an object's state machine, called once per frame.
/// </summary>
public delegate void FPObjectState();
