// Stand-in for the QuickEngine library's extensions namespace: src imports it and calls nothing from it.
namespace QuickEngine.Extensions
{
    public static class QuickEngineExtensions { }
}
