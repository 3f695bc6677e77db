using System;

/// <summary>
/// Apply this script to mark a class as not able to be autoreferenced.
/// </summary>
public class ExcludeFromReferences : Attribute {
    /// <summary>
    /// Carries no data; only its presence on a class matters.
    /// </summary>
    public ExcludeFromReferences() {}
}
