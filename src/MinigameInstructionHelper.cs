/// <summary>
/// Holds string identifiers for minigame introduction, instruction and feedback lines as public
/// static fields, each value being exactly the field's own name. Callers read a field rather than
/// typing the literal, so a misspelt name fails to compile instead of producing a wrong string. The
/// $ prefix on most values has no placeholders, so those strings equal plain literals. The fields
/// are static but neither readonly nor const, so any code can reassign one and change the value
/// every later reader sees.
/// </summary>
public static class MinigameInstructionHelper
{
		/// <summary>
		/// MG1000 has a general introduction plus three variants, each named by a pair taken from
		/// sound, object and number.
		/// </summary>
		public static string MG1000_Introduction = $"MG1000_Introduction";
		public static string MG1000_SOUND_OBJECT_Introduction = $"MG1000_SOUND_OBJECT_Introduction";
		public static string MG1000_SOUND_NUM_Introduction = $"MG1000_SOUND_NUM_Introduction";
		public static string MG1000_OBJECT_NUM_Introduction = $"MG1000_OBJECT_NUM_Introduction";

		/// <summary>
		/// MG3000 step 1 has two introduction lines, a More line, one instruction and a
		/// correct-answer feedback value.
		/// </summary>
		public static string MG3000_Step1_Introduction1 = $"MG3000_Step1_Introduction1";
		public static string MG3000_Step1_Introduction2 = $"MG3000_Step1_Introduction2";
		public static string MG3000_More = $"MG3000_More";
		public static string MG3000_Step1_Instruction1 = $"MG3000_Step1_Instruction1";
		public static string MG3000_Feedback_Correct = $"MG3000_Feedback_Correct";

		/// <summary>
		/// Step 2 has two introductions and one instruction, with no More or feedback value of its
		/// own.
		/// </summary>
		public static string MG3000_Step2_Introduction1 = $"MG3000_Step2_Introduction1";
		public static string MG3000_Step2_Introduction2 = $"MG3000_Step2_Introduction2";
		public static string MG3000_Step2_Instruction1 = $"MG3000_Step2_Instruction1";

		/// <summary>
		/// MG3010 follows the MG3000 step layout, with ToJoy in the slot where MG3000 has More and
		/// with no feedback value.
		/// </summary>
		public static string MG3010_Step1_Introduction1 = $"MG3010_Step1_Introduction1";
		public static string MG3010_Step1_Introduction2 = $"MG3010_Step1_Introduction2";
		public static string MG3010_ToJoy = $"MG3010_ToJoy";
		public static string MG3010_Step1_Instruction1 = $"MG3010_Step1_Instruction1";

		public static string MG3010_Step2_Introduction1 = $"MG3010_Step2_Introduction1";
		public static string MG3010_Step2_Introduction2 = $"MG3010_Step2_Introduction2";
		public static string MG3010_Step2_Instruction1 = $"MG3010_Step2_Instruction1";

		// Number Minigames

		public static string MG11000_Introduction = $"MG11000_Introduction";

		/// <summary>
		/// The number minigames, from MG11000 through MG22030, get one Introduction value each, and
		/// only MG22000 adds further values.
		/// </summary>
		public static string MG11010_Introduction = $"MG11010_Introduction";

		public static string MG11040_Introduction = $"MG11040_Introduction";

		public static string MG11050_Introduction = $"MG11050_Introduction";

		public static string MG15000_Introduction = $"MG15000_Introduction";

		public static string MG15010_Introduction = $"MG15010_Introduction";

		public static string MG15020_Introduction = $"MG15020_Introduction";

		public static string MG15030_Introduction = $"MG15030_Introduction";

		public static string MG16000_Introduction = $"MG16000_Introduction";

		public static string MG22000_Introduction = $"MG22000_Introduction";
		/// <summary>
		/// These three are written without $, which gives the same value. Their numbering starts at
		/// 3.
		/// </summary>
		public static string MG22000_Instruction_3 = "MG22000_Instruction_3";
		public static string MG22000_Instruction_4 = "MG22000_Instruction_4";
		public static string MG22000_Instruction_5 = "MG22000_Instruction_5";

		public static string MG22010_Introduction = $"MG22010_Introduction";

		public static string MG22020_Introduction = $"MG22020_Introduction";

		public static string MG22030_Introduction = $"MG22030_Introduction";

		// Generic Minigames
		public static string RMG31_Introduction = $"RMG31_Introduction";

		/// <summary>
		/// The generic minigames keep one Introduction value each, mostly in ascending number
		/// order.
		/// </summary>
		public static string RMG35_Introduction = $"RMG35_Introduction";

		public static string RMG40_Introduction = $"RMG40_Introduction";		

		public static string RMG110_Introduction = $"RMG110_Introduction";

		public static string RMG111_Introduction = $"RMG111_Introduction";

		public static string RMG220_Introduction = $"RMG220_Introduction";

		public static string RMG230_Introduction = $"RMG230_Introduction";

		public static string RMG280_Introduction = $"RMG280_Introduction";		

		public static string RMG380_Introduction = $"RMG380_Introduction";		

		public static string RMG390_Introduction = $"RMG390_Introduction";		

		public static string RMG440_Introduction = $"RMG440_Introduction";

		public static string RMG460_Introduction = $"RMG460_Introduction";			

		public static string RMG500_Introduction = $"RMG500_Introduction";		

		public static string RMG512_Introduction = $"RMG512_Introduction";

		public static string RMG513_Introduction = $"RMG513_Introduction";		

		public static string RMG514_Introduction = $"RMG514_Introduction";		

		public static string RMG515_Introduction = $"RMG515_Introduction";		

		public static string RMG516_Introduction = $"RMG516_Introduction";

		public static string RMG517_Introduction = $"RMG517_Introduction";		

		public static string RMG518_Introduction = $"RMG518_Introduction";		

		public static string RMG519_Introduction = $"RMG519_Introduction";		

		public static string RMG520_Introduction = $"RMG520_Introduction";		

		public static string RMG521_Introduction = $"RMG521_Introduction";		

		public static string RMG522_Introduction = $"RMG522_Introduction";		

		public static string RMG523_Introduction = $"RMG523_Introduction";		

		public static string RMG524_Introduction = $"RMG524_Introduction";		

		public static string RMG525_Introduction = $"RMG525_Introduction";	

		public static string RMG546_Introduction = $"RMG546_Introduction";

		public static string RMG591_Introduction = $"RMG591_Introduction";	

		public static string RMG610_Introduction = $"RMG610_Introduction";		

		public static string RMG611_Introduction = $"RMG611_Introduction";	

		public static string RMG615_Introduction = $"RMG615_Introduction";	

		public static string RMG640_Introduction = $"RMG640_Introduction";		

		/// <summary>
		/// RMG600 comes after RMG640 here, and field order has no effect on any value.
		/// </summary>
		public static string RMG600_Introduction = $"RMG600_Introduction";
}
