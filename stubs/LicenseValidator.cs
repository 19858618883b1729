// Stand-in for the maker's registration check. It knows no key scheme and refuses every registration file,
// so the program runs unregistered with its trial limit in force.
public static class LicenseValidator
{
    public static bool IsRegistered(string path)
    {
        return false;
    }
}
