/*
 * A vector written with Vector3ToSavedString must read back equal in every component, and text
 * lacking the semicolon separator must read as Vector3.zero.
 */
using UnityEngine;
using Xunit;

public class ConvertTypeTests
{
    [Fact]
    public void ASavedStringReadsBackToTheSameVector()
    {
        var v = new Vector3(-12.375f, 0.1f, 3000.5f);
        Assert.Equal(v, ConvertType.SavedStringToVector3(ConvertType.Vector3ToSavedString(v)));
    }

    [Fact]
    public void TextWithoutASemicolonReadsAsZero()
    {
        Assert.Equal(Vector3.zero, ConvertType.SavedStringToVector3("1.5:2"));
    }
}
