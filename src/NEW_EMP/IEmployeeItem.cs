/*
 * An IDateItem that also reports the id of its employee.
 */
using CMN;

namespace NEW_EMP
{
    public interface IEmployeeItem : IDateItem
    {
        uint EmployeeId { get; }
    }
}
