/// <summary>
/// Implemented by pooled components that clear their state when their object goes back to the pool.
/// </summary>
public interface IResetToDefaults
{
    void ResetToDefaults();
}
