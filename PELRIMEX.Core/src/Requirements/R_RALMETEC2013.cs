/*
 * Empty marker interfaces for the RALMETEC2013 requirements, numbered from 0002 to 0039. A type
 * that meets one lists it among its bases, so finding the types that implement a marker finds the
 * code for that requirement.
 */
namespace PELRIMEX.Core.Requirements
{
    // Requirement markers: types name the requirements they meet; nothing is used through them.
    public interface R_RALMETEC2013_0002 { }
    public interface R_RALMETEC2013_0003 { }
    public interface R_RALMETEC2013_0004 { }
    public interface R_RALMETEC2013_0005 { }
    public interface R_RALMETEC2013_0006 { }
    public interface R_RALMETEC2013_0007 { }
    public interface R_RALMETEC2013_0008 { }
    public interface R_RALMETEC2013_0009 { }
    public interface R_RALMETEC2013_0010 { }
    public interface R_RALMETEC2013_0011 { }
    public interface R_RALMETEC2013_0012 { }
    public interface R_RALMETEC2013_0013 { }
    public interface R_RALMETEC2013_0014 { }
    public interface R_RALMETEC2013_0015 { }
    public interface R_RALMETEC2013_0016 { }
    public interface R_RALMETEC2013_0017 { }
    public interface R_RALMETEC2013_0018 { }
    public interface R_RALMETEC2013_0019 { }
    public interface R_RALMETEC2013_0020 { }
    public interface R_RALMETEC2013_0021 { }
    public interface R_RALMETEC2013_0022 { }
    public interface R_RALMETEC2013_0023 { }
    public interface R_RALMETEC2013_0024 { }
    public interface R_RALMETEC2013_0025 { }
    public interface R_RALMETEC2013_0026 { }
    public interface R_RALMETEC2013_0027 { }
    public interface R_RALMETEC2013_0028 { }
    public interface R_RALMETEC2013_0029 { }
    public interface R_RALMETEC2013_0030 { }
    public interface R_RALMETEC2013_0031 { }
    public interface R_RALMETEC2013_0032 { }
    public interface R_RALMETEC2013_0033 { }
    public interface R_RALMETEC2013_0034 { }
    public interface R_RALMETEC2013_0035 { }
    public interface R_RALMETEC2013_0036 { }
    public interface R_RALMETEC2013_0037 { }
    public interface R_RALMETEC2013_0038 { }
    public interface R_RALMETEC2013_0039 { }
}
