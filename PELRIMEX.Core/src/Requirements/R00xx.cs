namespace PELRIMEX.Requirements
{
    // Requirement markers: types name the requirements they meet; nothing is used through them.
    public interface R0001 { }
    public interface R0002 { }
    public interface R0003 { }
    public interface R0004 { }
    public interface R0005 { }
    public interface R0006 { }
    public interface R0009 { }
    public interface R0010 { }
    public interface R0011 { }
    public interface R0012 { }
    public interface R0013 { }
    public interface R0014 { }
    public interface R0027 { }
}
