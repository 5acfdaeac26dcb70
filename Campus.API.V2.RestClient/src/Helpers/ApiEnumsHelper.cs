/*
 * Converts nullable grade enums to plain values; GetValueOrDefault turns null into the enum's zero
 * value.
 */
using Campus.API.V2.RestClient.DTOs;

namespace Campus.API.V2.RestClient.Helpers
{
    public static class ApiEnumsHelper
    {
        public static GradeType GradeTypeConv(GradeType? type) => type.GetValueOrDefault();
        public static GradeState GradeStateConv(GradeState? type) => type.GetValueOrDefault();
    }
}
