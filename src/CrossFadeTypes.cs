/// <summary>
/// Three cross-fade choices: None, InAndOut and OutOnly.
/// </summary>
public enum CrossFadeTypes
{
    None,
    InAndOut,
    OutOnly
}
