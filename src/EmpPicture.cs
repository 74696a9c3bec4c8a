/*
 * EmpPicture: an employee's photo, kept as an image in the employee_pictures table.
 */
using System.Drawing;
using System.IO;

public static class EmpPicture
{
    /// <summary>
    /// The photo of the employee (employees.id); null when there is none.
    /// </summary>
    public static Image Get(uint employeeId)
    {
        object v = SqlMacros.QueryCommand("select picture from employee_pictures where employee = @e", DBUtils.OpenConnection)
            .With("@e", employeeId).ExecuteScalar();
        byte[] data = v as byte[];
        if (data == null || data.Length == 0)
            return null;
        return Image.FromStream(new MemoryStream(data));
    }
}
