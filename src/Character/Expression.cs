/*
 * Names three character expressions with explicit values starting at zero.
 */
namespace ZalbeTix.Character
{
	public enum Expression
	{
		NORMAL = 0,
		SHOCKED = 1,
		DEAD = 2
	}
}
