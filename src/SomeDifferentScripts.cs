// Wobble, Jiggering and UI_Anims name this namespace in their usings; none of its types is used.
namespace Assets.Scripts.some.different.scripts
{
}
