/*
 * Gathers the settings for one card frame through chained setters, each storing a value and
 * returning the same builder, and then build() turns them into a live frame. build() instantiates
 * the CardFrame prefab loaded from Resources, parents it under the container's transform,
 * initializes it with the stored values and then positions it. The container must be set before
 * build(), since its transform is read there. The builder keeps its values, so a second build()
 * creates another frame with the same settings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class CardFrameBuilder {
	
	private BaseSceneController controller;
	private GameObject container;
	private Card card;
	private float x;
	private float y;
	private float width;
	private float height;
	/// <summary>
	/// Defaults to true, so a frame reacts to clicks unless setClickable(false) is called.
	/// </summary>
	private bool clickable = true;
	private bool useSmallImage;

	public CardFrameBuilder() {

	}
	
	public CardFrameBuilder setController(BaseSceneController controller) {
		this.controller = controller;
		return this;
	}

	public CardFrameBuilder setContainer(GameObject container) {
		this.container = container;
		return this;
	}

	public CardFrameBuilder setCard(Card card) {
		this.card = card;
		return this;
	}

	public CardFrameBuilder setX(float x) {
		this.x = x;
		return this;
	}

	public CardFrameBuilder setY(float y) {
		this.y = y;
		return this;
	}

	public CardFrameBuilder setWidth(float width) {
		this.width = width;
		return this;
	}

	public CardFrameBuilder setHeight(float height) {
		this.height = height;
		return this;
	}

	public CardFrameBuilder setClickable(bool clickable) {
		this.clickable = clickable;
		return this;
	}

	public CardFrameBuilder setUseSmallImage(bool useSmallImage) {
		this.useSmallImage = useSmallImage;
		return this;
	}
	
	public CardFrame build() {
		GameObject cardFrame = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/card/CardFrame"));
		CardFrame cardFrameHandler = cardFrame.GetComponent<CardFrame>();
		cardFrame.transform.SetParent (this.container.transform);
		cardFrameHandler.init (controller, width, height, card, 0, this.clickable, this.useSmallImage);
		cardFrameHandler.setPosition (x, y);
		return cardFrameHandler;
	}

}
