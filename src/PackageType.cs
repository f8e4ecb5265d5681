/// <summary>
/// Kinds of package that the DropPackage popup passes to OnlineDrop.DropPackage.
/// </summary>
public enum PackageType
{
    IncreaseEarn,
    Crafts
}
