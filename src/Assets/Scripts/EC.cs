// enemy preset ids that are not monsters of their own and stay out of the bestiary:
// the Blue Abomination's clone, the PvP opponent and the Dark Lord's four orbs
public enum EC
{
	DOCTOR = 75,
	DOCTOR_CARD_ZONE = 84,
	SWORD_MASTER_1 = 79,
	SWORD_MASTER_6 = 80,
	SWORD_MASTER_7 = 81,
	SWORD_MASTER_8 = 82,
	SWORD_MASTER_10 = 83
}
