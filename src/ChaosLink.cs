/*
 * The switch another plug-in sets to ask for chaos. While Active is set, ClapperPlugin.Update
 * spawns an extra Hidden enemy on the host every few seconds.
 */
namespace Clapper;

public static class ChaosLink
{
    public static bool Active;
}
