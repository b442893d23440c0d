/*
 * Returns random names from one shared generator, picking the male or female first-name source
 * with even odds and a separate last-name source.
 */
using System;
using Sobriquet;
using UnityEngine;

public class NameGenerator
{
    static DefaultGenerators generator = new DefaultGenerators(4);

    public static string FirstName()
    {
        if (UnityEngine.Random.Range(0, 2) > 0)
        {
            return generator.MaleFirstName.Next();
        }
        else
        {
            return generator.FemaleFirstName.Next();
        }
    }

    public static string LastName()
    {
        return generator.LastName.Next();
    }
}
