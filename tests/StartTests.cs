using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartScreenFadesInAndEnablesStartAfterTwoSeconds()
    {
        Load();
        Light2D light = Find<Light2D>();
        Text loading = Named<Text>("LoadingText");
        Assert.Equal("最高分: 0", Named<Text>("BestScoreText").text);
        Assert.False(Named<Button>("StartButton").interactable);

        Run(0.5f);
        Assert.InRange(light.intensity, 0.3f, 0.9f);
        Assert.InRange(loading.color.a, 0.1f, 0.9f);
        Run(0.6f);
        Assert.Equal(1f, light.intensity);
        Run(1f);
        Assert.True(Named<Button>("StartButton").interactable);
        Assert.Null(Named<Text>("LoadingText"));
    }
}
