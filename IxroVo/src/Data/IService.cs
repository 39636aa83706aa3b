namespace IxroVo.Data
{
    /// <summary>
    /// A service that reads and writes one kind of entity in the local database.
    /// </summary>
    public interface IService
    {
    }
}
