// WindowPreferences imports this namespace; no converter is written in it yet.
namespace OblaDex.Interface.Converters
{
}
