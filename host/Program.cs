using System;

Scene.Load();
Console.Write(Scene.Show());
string line;
while ((line = Console.ReadLine()) != null)
	Console.Write(Scene.Do(line));
