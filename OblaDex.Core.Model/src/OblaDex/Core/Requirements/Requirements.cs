namespace OblaDex.Core.Requirements
{
    /// <summary>
    /// Markers naming the requirements a type fulfils. Nothing is called through them.
    /// </summary>
    public interface Requirement_2013_000 { }
    public interface Requirement_2013_001 { }
    public interface Requirement_2013_002 { }
    public interface Requirement_2013_003 { }
    public interface Requirement_2013_004 { }
    public interface Requirement_2013_005 { }
    public interface Requirement_2013_006 { }
    public interface Requirement_2013_007 { }
    public interface Requirement_2013_008 { }
    public interface Requirement_2013_009 { }
}
