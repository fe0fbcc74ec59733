using System;

namespace Common.ViewModels
{
    public enum SortType { None, String, NaturalString, Integer, Double, Date, Deadline }
}
