using System;

Scene.Load();
Console.Write(Scene.Show());
string line;
while ((line = Console.ReadLine()) != null)
{
	// As in the engine, a script's error is printed and the game goes on.
	try
	{
		Console.Write(Scene.Do(line));
	}
	catch (Exception e)
	{
		Console.WriteLine((e.InnerException ?? e).Message);
	}
}
