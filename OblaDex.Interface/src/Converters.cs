// WindowPreferences imports this namespace.
namespace OblaDex.Interface.Converters
{
}
