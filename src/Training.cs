/*
 * Creates an employee's initial orientation training row and updates that employee's department 3
 * application row with a training date or training id, each time setting changed to 1. Every
 * public method calls init first, which sets the shared DBTable name on first use.
 */
using System;
using System.Data;
using CMN;

public class Training : DBItem<Training>
{
    static bool inited = false;
    static void init()
    {
        // The flag makes the assignment happen only once per process.
        if (!inited) {
            DBTable = "personal__trainings";
            inited = true;
        }
    }
    public static uint CreateInitial(IDbConnection conn, IDbTransaction tran, uint employee, DateTime date, ref string err)
    {
        init();
        var t = new Training();
        t.set("employee", employee);
        t.set("date", new DTime(date));
        t.set("title", "Initial Orientation Training");
        t.set("initial", 1);
        t.set("changed", 1);
        // The new row's Id is returned on success and 0 on failure.
        if (t.DBCreate(conn, tran, ref err)) return t.Id;
        return 0;
    }
    public static bool SetTrainingDate(IDbConnection conn, IDbTransaction tran, uint employee, DTime date, ref string err)
    {
        init();
        var sql = "update personal__dep_application set training_date = {0},changed=1 where department=3 and employee={1}";
        // SqlValue formats the date for SQL, while employee is inserted as a plain number.
        sql = string.Format(sql, SqlMacros.SqlValue(date), employee);
        return ExecuteOnRow(SqlMacros.QueryCommand(sql, conn, tran), ref err);
    }
    public static bool SetTrainingId(IDbConnection conn, IDbTransaction tran, uint employee, uint training, ref string err)
    {
        init();
        var sql = "update personal__dep_application set training = {0},changed=1 where department=3 and employee={1}";
        sql = string.Format(sql, training, employee);
        return ExecuteOnRow(SqlMacros.QueryCommand(sql, conn, tran), ref err);
    }
}
