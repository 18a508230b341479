// bosses whose floor mechanics other code looks up by id
public enum GOOD_MOD_ID
{
	ID_STONES = Declarations.B_R_FERAL_OGRE_ID
}
