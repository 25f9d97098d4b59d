/// <summary>
/// Marks an asset reference that may be left unset and resolved later by its id (AssetId).
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field)]
public class LateAttribute : System.Attribute {}
