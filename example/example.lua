-- Uses both bindings as a game script does. The host gives one UI Image as the global image.
local r = SpriteRenderer.New()
r.flipX = true
r.drawMode = 1 -- Sliced
r.size = { x = 2, y = 1 }
print("renderer", r, "flipX", r.flipX, "drawMode", r.drawMode, "size", r.size.x, r.size.y)

-- Pictures come from url_1, else url_2; set PIC_URL to a picture server of your own.
SuperAtlas.url_1 = os.getenv("PIC_URL") or "http://127.0.0.1:9/pics/"
SuperAtlas.url_2 = "http://127.0.0.1:9/backup/"
local atlas = SuperAtlas.CreateAtlas("icons", 4, 256)
print("atlas", atlas.name, "packs", atlas:AddTextureToPack("notfound"))

atlas:RequestPic("hero.png", r, function(sprite) print("hero downloaded", sprite) end)
print("renderer shows", r.sprite)

-- With no picture at either address, the image shows the not-found picture instead.
atlas:FillSprite(image, "hero.png", "notfound", function(sprite) print("hero downloaded", sprite) end)
