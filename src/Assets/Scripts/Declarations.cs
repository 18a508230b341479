/*
 * Gathers game-wide tuning values and identifiers as public statics: grid and camera metrics,
 * diamond, chest and bread economy numbers, equipment slot indices, damage-source IDs, boss and
 * orb preset IDs, language labels and tutorial IDs. The const members are fixed at compile time,
 * while the static fields can be reassigned at runtime. BossBeh compares enemy preset ids against
 * the boss constants, and DisplayBread shows MAX_BREAD_CHAR.
 */
using UnityEngine;

public class Declarations{
	/// <summary>
	/// Rebuilt on every read by appending the folder path to Application.dataPath, so it follows
	/// whatever that property returns at the time.
	/// </summary>
	public static string PATH_LevelsCSV{
        get{
            return  Application.dataPath + "/Resources/LevelsCSV";
        }
    }
    
    public static float CELL_VALUE = 0.05f; //scale of gameobject
    public static Vector3 TRASH = new Vector3(-1000, 1000, 0);
    public static float WIDTH_CELL = 1.6f;// (width of sprite + space) * scale
    
    public static float CELL_SPEED = 15f;
    public static float BLOW_BREAK = 0.14f;
    /// <summary>
    /// Static field initializers run in textual order, so WIDTH_CELL and BLOW_BREAK must stay
    /// declared above this line. The result, 1.6 / 0.14 ≈ 11.43, is fixed once at type
    /// initialization and does not follow later changes to either field.
    /// </summary>
    public static float PLAYER_SPD = Declarations.WIDTH_CELL / Declarations.BLOW_BREAK;
    /// <summary>
    /// With WIDTH_CELL at 1.6 this is 2.0 - 0.4 = 1.6. Like the 16:9 value below (1.6 - 0.4 = 1.2),
    /// it is computed once when the class initializes.
    /// </summary>
    public static float CAM_OFFSET_X_4x3 = Declarations.WIDTH_CELL * 1.25f - Declarations.WIDTH_CELL * 0.25f;
    public static float CAM_OFFSET_X_16x9 = Declarations.WIDTH_CELL * 1f - Declarations.WIDTH_CELL * 0.25f;
    /// <summary>
    /// Starts at 0 and, unlike the two offsets above, does not derive from WIDTH_CELL.
    /// </summary>
    public static float CAM_OFFSET_X =  0;
    
    public static float MoneyToDiam = 0.1f;
    
    public static float DiamondPricePerMinute = 0.75f;
    
    public static int DIAMONDS_1 =400;
    public static int DIAMONDS_2 =2500;
    public static int DIAMONDS_3 =6000;

/// <summary>
/// Nested inside Declarations, so it is referenced as Declarations.DiamondsType. None takes the
/// default value 0, and the rest follow as 1 to 3.
/// </summary>
public enum DiamondsType {
     None,
     Diamonds_1,
     Diamonds_2,
     Diamonds_3
}

    
    public static int CHEST_SILVER_DIAM_COST =350;
    public static int CHEST_GOLD_DIAM_COST =700;
    public static int CHEST_AMETHYST_DIAM_COST =3000;
    
    public static int MAX_BREAD_COUNT = 250;
    public static int BREAD_WAIT_TIME = 60;
    public static int BREAD_DIAMOND_COST = 25;
    public static int BREAD_MOVES_COUNT = 1;

    public static int BREAD_ADD_INGAMEPLAY_COUNT = 25;
    public static int BREAD_ADD_INTOWN_COUNT = 50;

    public static int FB_PRICE = 50;


    public static int MULTI_MIN_LVL = 19;
    public static int CELL_FIRE_DAMAGE = 10;


    public static string MAX_BREAD_CHAR = "++";


	public const int BASE_MAGIC_ID = 30000;
	
    /// <summary>
    /// The nine equipment slots form the contiguous range 0 to 8.
    /// </summary>
    public const int SLOT_WEAPON_CLOSE 	= 0;
    public const int SLOT_WEAPON_RANGE  = 1;
    public const int SLOT_MAGIC_1		= 2;
    public const int SLOT_MAGIC_2		= 3;
    public const int SLOT_MAGIC_3		= 4;
	public const int SLOT_HELMET   		= 5;
    public const int SLOT_RING         	= 6;
    public const int SLOT_ARMOR         = 7;
    public const int SLOT_BOOTS        	= 8;
    
    public const int SPECIAL_DMG_FIRE = 5;
    public const int SPECIAL_DMG_ICE = 5;
    public const int SPECIAL_DMG_POISON = 5;
    public const int SPECIAL_DMG_LIGHTING = 5;
   
    public const int SPECIAL_DMG_ID = 80000;
    public const int GENERATOR_DMG_ID   = 90000;
    public const int STONE_BOMB_DMG_ID   = 90001;
    public const int PYLON_DMG_ID   = 90002;
    public const int CHIMERA_DMG_ID   = 100000;

    /// <summary>
    /// Victory is set explicitly to 1, so the default value 0 of this enum matches no named member.
    /// </summary>
    public enum DungeonState { Victory = 1 }
    
    public const string English = "English [EN]";
    public const string Polish = "Polish [PL]";
    public const string German = "German [GR]";
    public const string Russin = "Russian [RU]";
    public const string French = "French [FR]";
    public const string Spanish = "Spanish [SP]";
	
    public const int MAX_ITEMS_SET_COUNT = 5;
    public const int MAX_NOTES_COUNT = 15;
	
    public const int MAX_MAGIC_SKILLS_COUNT = 33;

    
	//BOSS---------------------------------------------------------

    //BOSS IDS
        public const int B_I_BLUE_ABOM_ID     = 10;
        /// <summary>
        /// BossBeh.Init matches enemy preset ids against these values to choose each boss's skill
        /// set; an id with no matching branch there gets no skills.
        /// </summary>
        public const int B_I_BLUE_ABOM_CLONE_ID = 75;
        public const int B_I_JOTUN_KING_ID    = 11;
        public const int B_I_LORD_MORNTEETH_ID = 12;
        
        public const int B_G_GIANT_SPIDER_ID  = 23;
        public const int B_G_GIANT_WASP_ID    = 24;
        public const int B_G_SPIDER_QUEEN_ID  = 25;
        
        public const int B_D_ANT_QUEEN_ID  = 36;
        public const int B_D_GIANT_SCORPION_ID  = 37;
        public const int B_D_WORLD_EATER_ID  = 38;
        
        public const int B_D_GOLDEN_DRAGON_ID = 49;
        public const int B_D_IRON_GIANT_ID    = 50;
        public const int B_D_DARK_LORD_ID     = 51;
        
        public const int B_R_GIANT_ROCK_GOLEM_ID = 62;
        public const int B_R_FERAL_OGRE_ID       = 63;
        public const int B_R_VESSEL_WICKED_ID    = 64;

        public const int B_R_DIABLO_2_ID    = 78;


        //ORBS IDS
        public const int ORB_RED_ID    = 79;
        public const int ORB_GREEN_ID    = 80;
        public const int ORB_BLUE_ID    = 81;
        public const int ORB_YELLOW_ID    = 82;

        //PVP ID
        public const int PVP_ID    = 84; //added to enemy presets

    //CONSTANTS---------------------
    public const float PVP_TURN_LENGTH = 20;

    /// <summary>
    /// Eleven tutorial IDs, numbered contiguously from 0 to 10.
    /// </summary>
    public const int TUTORIAL_ID_WELCOME  =0;
    public const int TUTORIAL_ID_MAP  =1;
    public const int TUTORIAL_ID_GAMEPLAY  =2;
    public const int TUTORIAL_ID_TOWN  =3;
    public const int TUTORIAL_ID_EQUIPMENT  =4;
    public const int TUTORIAL_ID_TAVERN   =5;
    public const int TUTORIAL_ID_MAGE  =6;
    public const int TUTORIAL_ID_VICTORY =7;
    public const int TUTORIAL_ID_LVLUP =8;
    public const int TUTORIAL_ID_CHEST =9;
    public const int TUTORIAL_ID_NOMOVES  =10;




}
