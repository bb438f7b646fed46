/// <summary>
/// Tests a sparkle by name, and registers or deregisters UISparkle delegates under a name.
/// </summary>
public interface ISparkleManager
{
    bool SparkleTest(string name);

    void RegisterUISparkleDelegate(string name, UISparkle.OnUISparkleDelegate function);

    void DeregisterUISparkleDelegate(string name, UISparkle.OnUISparkleDelegate function);
}
