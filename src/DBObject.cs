/*
 * A row of any query, read by column name.
 */
public class DBObject : Sql.BaseObject<DBObject>
{
}
