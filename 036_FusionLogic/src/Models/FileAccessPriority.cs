/*
 * Ranks access priority as integers 0 to 15, in three bands of five levels (CU 11–15, U 6–10, A
 * 1–5).
 */
namespace FusionLogic.Models
{
    public enum FileAccessPriority
    {
        CU_VeryHigh = 15,
        CU_High = 14,
        CU_Medium = 13,
        CU_Low = 12,
        CU_VeryLow = 11,
        U_VeryHigh = 10,
        U_High = 9,
        U_Medium = 8,
        U_Low = 7,
        U_VeryLow = 6,
        A_VeryHigh = 5,
        A_High = 4,
        A_Medium = 3,
        A_Low = 2,
        A_VeryLow = 1,
        /// <summary>
        /// As zero, this is every unassigned value's default.
        /// </summary>
        NotSet = 0
    }
}
